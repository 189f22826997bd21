// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentationAttribute (namespace MvvmCross.Platforms.Android.Presenters.Attributes).
using System;
using MvvmCross.Presenters.Attributes;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>
    /// The view is an activity, started with an intent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
    }
}
