// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.MvxAndroidMainThreadDispatcher (namespace MvvmCross.Platforms.Android.Views).
using System;
using MvvmCross.Base;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// Main-thread work is posted to the main thread (Application.SynchronizationContext), so it
    /// never runs while the main thread handles a message (a fragment's lifecycle); on the main
    /// thread it runs at once.
    /// </summary>
    public class MvxAndroidMainThreadDispatcher : MvxMainThreadAsyncDispatcher
    {
        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            global::Android.App.Application.SynchronizationContext.Post(ignored => ExceptionMaskedAction(action, maskExceptions), null);
            return true;
        }
    }
}
