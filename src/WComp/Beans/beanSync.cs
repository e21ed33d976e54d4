/*
 * Turns method calls into events: sync() raises outSync with no payload, and save() forwards its
 * string to outSave. Both events are raised only when a handler is subscribed.
 */
using System;
using System.Runtime.CompilerServices;

namespace WComp.Beans
{
    [BeanAttribute(Category = "QuaneroTracker")]
    public class beanSync
    {
        public delegate void VoidValueEventHandler();
        public delegate void StringValueEventHandler(string s);

        private VoidValueEventHandler syncEvent;
        private StringValueEventHandler saveEvent;

        public void save(string listImage)
        {
            FireListPath(listImage);
        }

        public event VoidValueEventHandler outSync
        {
            // On an instance accessor, Synchronized locks the bean itself, so subscribing and
            // unsubscribing on both events share one lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { syncEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { syncEvent -= value; }
        }

        public event StringValueEventHandler outSave
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { saveEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { saveEvent -= value; }
        }

        public void sync()
        {
            if (syncEvent != null)
            {
                // With no subscribers, sync() returns without doing anything.
                syncEvent();
            }
        }

        private void FireListPath(string listPath)
        {
            // A null or empty path is dropped, so outSave handlers only ever receive non-empty
            // strings.
            if (saveEvent != null && listPath != null && !listPath.Equals(""))
            {
                saveEvent(listPath);
            }
        }
    }
}

namespace beanSync
{
    public class MyClass
    {
        public MyClass()
        {
        }
    }
}
