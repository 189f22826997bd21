// Stands in for Mono.Android's Android.OS.Looper and Handler (the main thread's message queue).
// Plain: there is no separate UI thread, so posted work runs at once on the caller's thread, and
// delayed work runs on a timer; while the host hands the main thread a user's input (Dispatch), a
// fragment transaction committed meanwhile runs once the input has been handled, and work another
// thread runs on the UI thread waits for that. A list's rows are made on the main thread only: a
// change another thread reports waits for the host's next message (PostFromOtherThread).
using System;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    [Register ("android/os/Looper", DoNotGenerateAcw = true)]
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper ();
        [ThreadStatic]
        static System.Collections.Generic.Queue<Action> messageQueue;

        Looper ()
        {
        }

        /// <summary>
        /// Not a Mono.Android member: the host hands a user's input to the main thread as one
        /// message. Work other threads posted to the main thread runs before it; work the app posts
        /// to follow it (a fragment transaction's commit) runs once the message has been handled, in
        /// order, as the device's main looper runs it.
        /// </summary>
        public void Dispatch (Action message)
        {
            if (messageQueue != null) {
                message ();
                return;
            }
            lock (dispatching) {
                messageQueue = new System.Collections.Generic.Queue<Action> ();
                try {
                    lock (posted) {
                        while (posted.Count > 0)
                            messageQueue.Enqueue (posted.Dequeue ());
                    }
                    messageQueue.Enqueue (message);
                    for (var work = Next (); work != null; work = Next ())
                        work ();
                } finally {
                    messageQueue = null;
                }
            }
        }

        static readonly object dispatching = new object ();
        static readonly System.Collections.Generic.Queue<Action> posted = new System.Collections.Generic.Queue<Action> ();

        /// <summary>The next work of the message being dispatched: queued after it, else posted from another thread meanwhile.</summary>
        static Action Next ()
        {
            if (messageQueue.Count > 0)
                return messageQueue.Dequeue ();
            lock (posted)
                return posted.Count > 0 ? posted.Dequeue () : null;
        }

        /// <summary>
        /// Posts the work to the main thread when this thread is not handling the host's message:
        /// it runs with the next message (before it), as the device's main looper runs work other
        /// threads post to it; true when posted, false on the main thread, which does the work itself.
        /// </summary>
        internal static bool PostFromOtherThread (Action work)
        {
            if (messageQueue != null)
                return false;
            lock (posted)
                posted.Enqueue (work);
            return true;
        }

        /// <summary>The due times of the delayed work not yet run (Handler.PostDelayed).</summary>
        static readonly System.Collections.Generic.List<DateTime> delayed = new System.Collections.Generic.List<DateTime> ();

        /// <summary>Notes delayed work due then (added false), or that it has run (true).</summary>
        internal static void Delayed (DateTime due, bool ran)
        {
            lock (delayed) {
                if (ran)
                    delayed.Remove (due);
                else
                    delayed.Add (due);
            }
        }

        /// <summary>
        /// Not a Mono.Android member (a device's MessageQueue.isIdle): whether no work waits for the
        /// main thread, neither posted nor delayed work that is due.
        /// </summary>
        public bool IsIdle {
            get {
                lock (posted)
                    lock (delayed)
                        return posted.Count == 0 && !delayed.Exists (due => due <= DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Runs work another thread hands the main thread (Activity.RunOnUiThread): at once, but
        /// after the input the host is dispatching and the work queued after it (a dialog the
        /// input shows is made before a reply's work reaches its views), as the device's main
        /// looper runs posted work after the message it is handling.
        /// </summary>
        internal static void RunAfterMessage (Action work)
        {
            if (messageQueue != null) {
                work ();
                return;
            }
            lock (dispatching)
                work ();
        }

        /// <summary>Queues the work after the message the host is dispatching on this thread; false when it dispatches none.</summary>
        internal static bool PostAfterMessage (Action work)
        {
            if (messageQueue == null)
                return false;
            messageQueue.Enqueue (work);
            return true;
        }

        public static Looper MainLooper => main;
        public static Looper MyLooper () => main;
        public static void Prepare () { }
        public static void Loop () { }
        public Java.Lang.Thread Thread => Java.Lang.Thread.CurrentThread ();
        public bool IsCurrentThread => true;
        public void Quit () { }
        public void QuitSafely () { }
    }

    [Register ("android/os/Handler", DoNotGenerateAcw = true)]
    public class Handler : Java.Lang.Object
    {
        readonly Action<Message> callback;

        public Handler ()
            : this (Looper.MainLooper)
        {
        }

        public Handler (Looper looper)
        {
            Looper = looper;
        }

        public Handler (Action<Message> handler)
            : this (Looper.MainLooper)
        {
            callback = handler;
        }

        public Handler (Looper looper, ICallback callback)
            : this (looper)
        {
            if (callback != null)
                this.callback = message => callback.HandleMessage (message);
        }

        public Looper Looper { get; }

        public bool Post (Action action)
        {
            action?.Invoke ();
            return true;
        }

        public bool Post (Java.Lang.IRunnable r)
        {
            r?.Run ();
            return true;
        }

        public bool PostDelayed (Action action, long delayMillis)
        {
            if (delayMillis <= 0)
                return Post (action);
            var due = DateTime.UtcNow.AddMilliseconds (delayMillis);
            Looper.Delayed (due, false);
            Timer timer = null;
            timer = new Timer (_ => {
                timer?.Dispose ();
                try {
                    action?.Invoke ();
                } finally {
                    Looper.Delayed (due, true);
                }
            }, null, delayMillis, Timeout.Infinite);
            return true;
        }

        public bool PostDelayed (Java.Lang.IRunnable r, long delayMillis) => PostDelayed (() => r?.Run (), delayMillis);

        public bool PostAtFrontOfQueue (Action action) => Post (action);

        public void RemoveCallbacks (Action action) { }
        public void RemoveCallbacks (Java.Lang.IRunnable r) { }
        public void RemoveCallbacksAndMessages (Java.Lang.Object token) { }
        public void RemoveMessages (int what) { }

        public virtual void HandleMessage (Message msg)
        {
            callback?.Invoke (msg);
        }

        public bool SendMessage (Message msg)
        {
            msg.Target = this;
            HandleMessage (msg);
            return true;
        }

        public bool SendEmptyMessage (int what) => SendMessage (new Message { What = what });

        public bool SendMessageDelayed (Message msg, long delayMillis) => PostDelayed (() => SendMessage (msg), delayMillis);

        public bool SendEmptyMessageDelayed (int what, long delayMillis) => SendMessageDelayed (new Message { What = what }, delayMillis);

        public Message ObtainMessage () => new Message { Target = this };

        public Message ObtainMessage (int what) => new Message { Target = this, What = what };

        public Message ObtainMessage (int what, Java.Lang.Object obj) => new Message { Target = this, What = what, Obj = obj };

        [Register ("android/os/Handler$Callback", "", "Android.OS.Handler/ICallbackInvoker")]
        public interface ICallback : IJavaObject
        {
            bool HandleMessage (Message msg);
        }
    }

    [Register ("android/os/Message", DoNotGenerateAcw = true)]
    public sealed class Message : Java.Lang.Object, IParcelable
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Bundle Data { get; set; }
        public Handler Target { get; set; }

        public static Message Obtain () => new Message ();
        public static Message Obtain (Handler h, int what) => new Message { Target = h, What = what };
        public void SendToTarget () => Target?.SendMessage (this);
    }
}
