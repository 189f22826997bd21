// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.IMvxListItemView (namespace MvvmCross.Platforms.Android.Binding.Views).
using Android.Views;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// One list row: the layout inflated from its template, bound to its item.
    /// </summary>
    public interface IMvxListItemView : IMvxDataConsumer, IMvxBindingContextOwner
    {
        int TemplateId { get; }

        View Content { get; }
    }
}
