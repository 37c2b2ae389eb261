/* Stand-in for kernel32.dll under Mono (CommonCS.dll.config maps it here): GetSystemTime from the
   clock in UTC, and ExitProcess. */
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

void GetSystemTime(SYSTEMTIME *st)
{
    struct timespec now;
    struct tm utc;
    clock_gettime(CLOCK_REALTIME, &now);
    gmtime_r(&now.tv_sec, &utc);
    st->wYear = utc.tm_year + 1900;
    st->wMonth = utc.tm_mon + 1;
    st->wDayOfWeek = utc.tm_wday;
    st->wDay = utc.tm_mday;
    st->wHour = utc.tm_hour;
    st->wMinute = utc.tm_min;
    st->wSecond = utc.tm_sec;
    st->wMilliseconds = now.tv_nsec / 1000000;
}

void ExitProcess(unsigned int code)
{
    exit(code);
}
