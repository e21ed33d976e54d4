/*
 * Declares an empty public class with only a parameterless constructor.
 */
using WComp.Beans;

namespace beanPanorama{
	public class MyClass {
		public MyClass(){}}}
