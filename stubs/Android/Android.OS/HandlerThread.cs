// Stands in for Mono.Android's Android.OS.HandlerThread (a thread with its own message loop). The
// host has one message loop whose posted work runs at once, so the thread's looper is that one and
// its own run ends straight away.
using Android.Runtime;

namespace Android.OS
{
    [Register ("android/os/HandlerThread", DoNotGenerateAcw = true)]
    public class HandlerThread : Java.Lang.Thread
    {
        public HandlerThread (string name)
            : base (name)
        {
        }

        public HandlerThread (string name, int priority)
            : base (name)
        {
            Priority = priority;
        }

        public Looper Looper => Looper.MainLooper;
        public int ThreadId => (int) Id;

        protected virtual void OnLooperPrepared () { }

        public override void Run () => OnLooperPrepared ();

        public bool Quit () => true;

        public bool QuitSafely () => true;
    }
}
