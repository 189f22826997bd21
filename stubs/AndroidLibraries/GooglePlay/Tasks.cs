// Stands in for Google Play services' Android.Gms.Tasks (Xamarin.GooglePlayServices.Tasks): a task
// and its success and failure listeners. Plain stand-in: the tasks the other stand-ins hand out are
// already finished, so a listener added to one is called at once.
using System;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener : IJavaObject
    {
        void OnSuccess (Java.Lang.Object result);
    }

    public interface IOnFailureListener : IJavaObject
    {
        void OnFailure (Java.Lang.Exception e);
    }

    /// <summary>The result of an asynchronous Play services call.</summary>
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }

        public abstract bool IsSuccessful { get; }

        public abstract Java.Lang.Exception Exception { get; }

        public abstract Task AddOnSuccessListener (IOnSuccessListener listener);

        public abstract Task AddOnFailureListener (IOnFailureListener listener);

        /// <summary>A task that has already succeeded with the given result.</summary>
        internal static Task FromResult (Java.Lang.Object result) => new CompletedTask (result, null);

        /// <summary>A task that has already failed with the given error.</summary>
        internal static Task FromException (Java.Lang.Exception error) => new CompletedTask (null, error);

        private sealed class CompletedTask : Task
        {
            private readonly Java.Lang.Object _result;
            private readonly Java.Lang.Exception _error;

            public CompletedTask (Java.Lang.Object result, Java.Lang.Exception error)
            {
                _result = result;
                _error = error;
            }

            public override bool IsComplete => true;

            public override bool IsSuccessful => _error == null;

            public override Java.Lang.Exception Exception => _error;

            public override Task AddOnSuccessListener (IOnSuccessListener listener)
            {
                if (listener == null)
                    throw new ArgumentNullException (nameof (listener));
                if (_error == null)
                    listener.OnSuccess (_result);
                return this;
            }

            public override Task AddOnFailureListener (IOnFailureListener listener)
            {
                if (listener == null)
                    throw new ArgumentNullException (nameof (listener));
                if (_error != null)
                    listener.OnFailure (_error);
                return this;
            }
        }
    }
}
