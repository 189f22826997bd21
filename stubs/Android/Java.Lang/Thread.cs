// Stands in for Mono.Android's Java.Lang.Thread (a thread of execution), over System.Threading.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Wraps a System.Threading.Thread. Unlike Java, a new thread is a background (daemon) thread
    /// by default, and Priority is only stored, never applied to the thread.
    /// </summary>
    [Register ("java/lang/Thread", DoNotGenerateAcw = true)]
    public class Thread : Object, IRunnable
    {
        readonly System.Threading.Thread thread;
        readonly IRunnable target;

        Thread (System.Threading.Thread thread)
        {
            this.thread = thread;
        }

        public Thread ()
        {
            thread = new System.Threading.Thread (Run) { IsBackground = true };
        }

        public Thread (string threadName)
            : this ()
        {
            Name = threadName;
        }

        public Thread (IRunnable runnable)
            : this ()
        {
            target = runnable;
        }

        public Thread (Action runnable)
            : this (new Runnable (runnable))
        {
        }

        public string Name { get => thread.Name; set => thread.Name = value; }
        public long Id => thread.ManagedThreadId;
        public bool IsAlive => thread.IsAlive;
        public bool Daemon { get => thread.IsBackground; set => thread.IsBackground = value; }
        public int Priority { get; set; } = 5;

        public static Thread CurrentThread () => new Thread (System.Threading.Thread.CurrentThread);
        public static void Sleep (long millis) => System.Threading.Thread.Sleep ((int) millis);
        public static void Yield () => System.Threading.Thread.Yield ();

        public virtual void Run () => target?.Run ();
        public void Start () => thread.Start ();
        public void Join () => thread.Join ();
        public void Join (long millis) => thread.Join ((int) millis);
        public void Interrupt () => thread.Interrupt ();
    }
}
