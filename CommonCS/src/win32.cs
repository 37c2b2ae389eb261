/*
 * Declares an internal class with no members.
 */
namespace CommonCS
{
	class Win32
	{
	}

}
