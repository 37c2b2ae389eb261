/*
 * Declares an empty public class with only a parameterless constructor.
 */
using System.Windows.Forms;
namespace CommonCS
{
	public class Class1
	{
		public Class1()
		{
		}
	}
}
