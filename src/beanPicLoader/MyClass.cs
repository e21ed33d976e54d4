/*
 * Declares an empty class with no members in this namespace.
 */
namespace beanPicLoader
{ 
    public class MyClass
    {
    }
}
