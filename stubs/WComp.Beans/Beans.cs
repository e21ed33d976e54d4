// Stand-in for WComp's bean API: the WComp container, the host that loads the beans, can't be had here.
// It holds only what the beans use: the Bean attribute and the IProxyBean marker.
using System;

namespace WComp.Beans
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BeanAttribute : Attribute
    {
        public BeanAttribute() { }

        public BeanAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; set; }
    }

    public interface IProxyBean
    {
    }
}
