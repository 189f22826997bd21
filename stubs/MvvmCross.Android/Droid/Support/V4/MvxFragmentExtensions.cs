// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V4.MvxFragmentExtensions (namespace MvvmCross.Droid.Support.V4).
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Droid.Support.V4
{
    public static class MvxFragmentExtensions
    {
        /// <summary>
        /// Makes the fragment's binding context inflate with its activity's inflater (a dialog
        /// fragment inflates its content before it has a view of its own), keeping the data context.
        /// </summary>
        public static void EnsureBindingContextIsSet(this MvxDialogFragment fragment)
        {
            var activity = fragment.Activity;
            fragment.EnsureBindingContextIsSet(activity != null ? activity.LayoutInflater : null);
        }

        public static void EnsureBindingContextIsSet(this MvxDialogFragment fragment, LayoutInflater inflater)
        {
            var holder = inflater != null ? new MvxSimpleLayoutInflaterHolder(inflater) : (IMvxLayoutInflaterHolder)fragment;
            if (fragment.BindingContext is IMvxAndroidBindingContext androidContext)
            {
                androidContext.LayoutInflaterHolder = holder;
            }
            else
            {
                fragment.BindingContext = new MvxAndroidBindingContext(fragment.Activity, holder, fragment.BindingContext?.DataContext);
            }
        }
    }
}
