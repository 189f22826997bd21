// Stands in for Mono.Android's Java.Util.Concurrent: TimeUnit, ICallable, IFuture, IExecutorService
// and Executors (work on background threads), over System.Threading.Tasks.
using System;
using System.Threading.Tasks;
using Android.Runtime;

namespace Java.Util.Concurrent
{
    [Register ("java/util/concurrent/TimeUnit", DoNotGenerateAcw = true)]
    public sealed class TimeUnit : Java.Lang.Object
    {
        public static readonly TimeUnit Nanoseconds = new TimeUnit (1e-6);
        public static readonly TimeUnit Microseconds = new TimeUnit (1e-3);
        public static readonly TimeUnit Milliseconds = new TimeUnit (1);
        public static readonly TimeUnit Seconds = new TimeUnit (1000);
        public static readonly TimeUnit Minutes = new TimeUnit (60000);
        public static readonly TimeUnit Hours = new TimeUnit (3600000);
        public static readonly TimeUnit Days = new TimeUnit (86400000);

        readonly double millis;

        TimeUnit (double millis) { this.millis = millis; }

        public long ToMillis (long duration) => (long) (duration * millis);
        public long ToSeconds (long duration) => (long) (duration * millis / 1000);
        public void Sleep (long timeout) => System.Threading.Thread.Sleep ((int) ToMillis (timeout));
    }

    [Register ("java/util/concurrent/Callable", "", "Java.Util.Concurrent.ICallableInvoker")]
    public interface ICallable : IJavaObject
    {
        Java.Lang.Object Call ();
    }

    [Register ("java/util/concurrent/Future", "", "Java.Util.Concurrent.IFutureInvoker")]
    public interface IFuture : IJavaObject
    {
        bool IsDone { get; }
        bool IsCancelled { get; }
        bool Cancel (bool mayInterruptIfRunning);
        Java.Lang.Object Get ();
        Java.Lang.Object Get (long timeout, TimeUnit unit);
    }

    [Register ("java/util/concurrent/ExecutorService", "", "Java.Util.Concurrent.IExecutorServiceInvoker")]
    public interface IExecutorService : IJavaObject
    {
        void Execute (Java.Lang.IRunnable command);
        IFuture Submit (ICallable task);
        IFuture Submit (Java.Lang.IRunnable task);
        void Shutdown ();
        bool IsShutdown { get; }
    }

    [Register ("java/util/concurrent/Executors", DoNotGenerateAcw = true)]
    public class Executors : Java.Lang.Object
    {
        public static IExecutorService NewSingleThreadExecutor () => new TaskExecutor (1);
        public static IExecutorService NewFixedThreadPool (int nThreads) => new TaskExecutor (nThreads);
        public static IExecutorService NewCachedThreadPool () => new TaskExecutor (int.MaxValue);

        sealed class TaskExecutor : Java.Lang.Object, IExecutorService
        {
            readonly System.Threading.SemaphoreSlim slots;

            public TaskExecutor (int threads)
            {
                // At most 64 tasks run at once here, even for NewCachedThreadPool, whose Java pool
                // has no such bound.
                slots = new System.Threading.SemaphoreSlim (System.Math.Min (threads, 64));
            }

            public bool IsShutdown { get; private set; }

            Task<Java.Lang.Object> Run (Func<Java.Lang.Object> work)
            {
                if (IsShutdown)
                    throw new RejectedExecutionException ();
                return Task.Run (async () => {
                    await slots.WaitAsync ().ConfigureAwait (false);
                    try {
                        return work ();
                    } finally {
                        slots.Release ();
                    }
                });
            }

            /// <summary>
            /// A null command is ignored here, and Submit with a null runnable still gives a
            /// future; Java's ExecutorService throws NullPointerException for both.
            /// </summary>
            public void Execute (Java.Lang.IRunnable command) => Run (() => { command?.Run (); return null; });
            public IFuture Submit (ICallable task) => new TaskFuture (Run (() => task.Call ()));
            public IFuture Submit (Java.Lang.IRunnable task) => new TaskFuture (Run (() => { task?.Run (); return null; }));
            public void Shutdown () => IsShutdown = true;
        }

        sealed class TaskFuture : Java.Lang.Object, IFuture
        {
            readonly Task<Java.Lang.Object> task;

            public TaskFuture (Task<Java.Lang.Object> task) { this.task = task; }

            public bool IsDone => task.IsCompleted;
            public bool IsCancelled => task.IsCanceled;
            /// <summary>
            /// Cancel never cancels here and always returns false, so IsCancelled stays false;
            /// Java's FutureTask cancels a task that is not yet done and returns true.
            /// </summary>
            public bool Cancel (bool mayInterruptIfRunning) => false;
            /// <summary>
            /// A task that threw rethrows its own exception here; Java's Future.get wraps it in
            /// ExecutionException.
            /// </summary>
            public Java.Lang.Object Get () => task.GetAwaiter ().GetResult ();

            public Java.Lang.Object Get (long timeout, TimeUnit unit)
            {
                if (!task.Wait ((int) unit.ToMillis (timeout)))
                    throw new TimeoutException ();
                return task.Result;
            }
        }
    }

    [Register ("java/util/concurrent/Semaphore", DoNotGenerateAcw = true)]
    public class Semaphore : Java.Lang.Object
    {
        readonly System.Threading.SemaphoreSlim permits;

        public Semaphore (int permits)
        {
            this.permits = new System.Threading.SemaphoreSlim (permits);
        }

        /// <summary>
        /// fair is ignored here; in Java it makes waiting threads get permits in arrival order.
        /// </summary>
        public Semaphore (int permits, bool fair)
            : this (permits)
        {
        }

        public int AvailablePermits () => permits.CurrentCount;
        public void Acquire () => permits.Wait ();
        public bool TryAcquire () => permits.Wait (0);
        public bool TryAcquire (long timeout, TimeUnit unit) => permits.Wait ((int) unit.ToMillis (timeout));
        public void Release () => permits.Release ();
    }

    [Register ("java/util/concurrent/RejectedExecutionException", DoNotGenerateAcw = true)]
    public class RejectedExecutionException : Java.Lang.RuntimeException
    {
    }

    [Register ("java/util/concurrent/TimeoutException", DoNotGenerateAcw = true)]
    public class TimeoutException : Java.Lang.Exception
    {
    }
}
