// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.IMvxAndroidView (namespace MvvmCross.Platforms.Android.Views).
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// A framework activity or fragment: a view with a view model, a binding context and an inflater.
    /// </summary>
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
    }
}
