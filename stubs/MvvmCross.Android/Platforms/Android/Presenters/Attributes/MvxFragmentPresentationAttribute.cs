// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Presenters.Attributes.MvxFragmentPresentationAttribute (namespace MvvmCross.Platforms.Android.Presenters.Attributes).
using System;
using MvvmCross.Presenters.Attributes;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>
    /// The view is a fragment put in a container of the activity that shows the host view model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        /// <summary>The id of an activity's content root (android.R.id.content).</summary>
        public const int AndroidContentId = 16908290;

        public MvxFragmentPresentationAttribute()
        {
        }

        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = AndroidContentId, bool addToBackStack = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ActivityHostViewModelType { get; set; }

        public int FragmentContentId { get; set; } = AndroidContentId;

        public bool AddToBackStack { get; set; }

        public string Tag { get; set; }
    }
}
