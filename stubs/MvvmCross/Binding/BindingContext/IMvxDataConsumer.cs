// Stands in for MvvmCross 6.4: MvvmCross.Binding.BindingContext.IMvxDataConsumer (namespace MvvmCross.Binding.BindingContext).
namespace MvvmCross.Binding.BindingContext
{
    /// <summary>
    /// Something that shows one data item (a list row).
    /// </summary>
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }
}
