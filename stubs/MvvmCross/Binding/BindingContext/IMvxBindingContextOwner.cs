// Stands in for MvvmCross 6.4: MvvmCross.Binding.BindingContext.IMvxBindingContextOwner (namespace MvvmCross.Binding.BindingContext).
namespace MvvmCross.Binding.BindingContext
{
    /// <summary>
    /// A view that owns a binding context (its data context is the view model).
    /// </summary>
    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }
}
