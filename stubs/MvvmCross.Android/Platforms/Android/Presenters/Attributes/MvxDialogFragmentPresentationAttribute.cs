// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Presenters.Attributes.MvxDialogFragmentPresentationAttribute (namespace MvvmCross.Platforms.Android.Presenters.Attributes).
using System;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>
    /// The view is a dialog fragment shown over the current activity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxDialogFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public bool Cancelable { get; set; } = true;
    }
}
