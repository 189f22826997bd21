// Stands in for AndroidX.Core.OS.CancellationSignal (Xamarin.AndroidX.Core): a flag an operation
// checks to learn it was cancelled, with an optional listener called once on cancel.
using System;
using Android.Runtime;

namespace AndroidX.Core.OS
{
    [Register ("androidx/core/os/CancellationSignal", DoNotGenerateAcw = true)]
    public sealed class CancellationSignal : Java.Lang.Object
    {
        public interface IOnCancelListener : IJavaObject
        {
            void OnCancel ();
        }

        readonly object gate = new object ();
        IOnCancelListener listener;

        public bool IsCanceled { get; private set; }

        public void Cancel ()
        {
            IOnCancelListener toCall;
            lock (gate) {
                if (IsCanceled)
                    return;
                IsCanceled = true;
                toCall = listener;
            }
            toCall?.OnCancel ();
        }

        public void SetOnCancelListener (IOnCancelListener listener)
        {
            bool call;
            lock (gate) {
                this.listener = listener;
                call = IsCanceled && listener != null;
            }
            if (call)
                listener.OnCancel ();
        }

        public void ThrowIfCanceled ()
        {
            // Throws a plain Java.Lang.RuntimeException here; AndroidX throws its
            // OperationCanceledException, which derives from RuntimeException.
            if (IsCanceled)
                throw new Java.Lang.RuntimeException ("Operation canceled");
        }
    }
}
