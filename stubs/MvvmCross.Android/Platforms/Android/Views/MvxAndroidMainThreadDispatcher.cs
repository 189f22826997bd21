// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.MvxAndroidMainThreadDispatcher (namespace MvvmCross.Platforms.Android.Views).
using System;
using MvvmCross.Base;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// Main-thread work goes to Application.SynchronizationContext: another thread runs it itself once
    /// the message the main thread handles (a fragment's lifecycle) is done, so never in the middle
    /// of one; on the main thread it runs at once.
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
