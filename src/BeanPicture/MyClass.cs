/*
 * Declares an empty public class with a constructor that does nothing.
 */
namespace BeanPicture
{
    public class MyClass
    {
        public MyClass()
        {
        }
    }
}
