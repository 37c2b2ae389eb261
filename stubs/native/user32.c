/* Stand-in for user32.dll's LockWindowUpdate under Mono: there is nothing to lock, it succeeds. */
int LockWindowUpdate(void *hwnd)
{
    return 1;
}
