// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.BindingContext.MvxSimpleLayoutInflaterHolder (namespace MvvmCross.Platforms.Android.Binding.BindingContext).
using Android.Views;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>
    /// Holds a given layout inflater.
    /// </summary>
    public class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater layoutInflater)
        {
            LayoutInflater = layoutInflater;
        }

        public LayoutInflater LayoutInflater { get; }
    }
}
