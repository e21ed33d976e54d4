/*
 * Declares an empty class with only a parameterless constructor.
 */
using WComp.Beans;

namespace beanEnableDetection
{
	public class MyClass
	{
		public MyClass()
		{
		}
	}
}
