// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V4.MvxFragmentExtensions (namespace MvvmCross.Droid.Support.V4).
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Droid.Support.V4
{
    public static class MvxFragmentExtensions
    {
        /// <summary>
        /// Readies the fragment for the framework: the fragment drives its view model's view
        /// events from its own lifecycle, so what is left is that it has a binding context.
        /// </summary>
        public static void AddEventListeners(this MvxDialogFragment fragment)
        {
            if (fragment.BindingContext == null)
            {
                fragment.BindingContext = new MvxAndroidBindingContext(fragment.Activity, fragment);
            }
        }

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
