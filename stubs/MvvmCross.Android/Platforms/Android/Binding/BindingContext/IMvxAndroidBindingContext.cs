// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext (namespace MvvmCross.Platforms.Android.Binding.BindingContext).
using Android.Views;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>
    /// A binding context that inflates layouts for its owner.
    /// </summary>
    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup);

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }
}
