// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.BindingContext.IMvxLayoutInflaterHolder (namespace MvvmCross.Platforms.Android.Binding.BindingContext).
using Android.Views;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>
    /// Something with a layout inflater (an activity, a fragment).
    /// </summary>
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }
}
