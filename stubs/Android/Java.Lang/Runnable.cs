// Stands in for Mono.Android's Java.Lang.IRunnable and Java.Lang.Runnable (a piece of work to run).
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register ("java/lang/Runnable", "", "Java.Lang.IRunnableInvoker")]
    public interface IRunnable : IJavaObject
    {
        void Run ();
    }

    [Register ("java/lang/Runnable", DoNotGenerateAcw = true)]
    public class Runnable : Object, IRunnable
    {
        readonly Action handler;

        public Runnable (Action handler)
        {
            this.handler = handler;
        }

        public virtual void Run ()
        {
            handler?.Invoke ();
        }
    }
}
