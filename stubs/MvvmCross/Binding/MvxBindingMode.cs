// Stands in for MvvmCross 6.4: MvvmCross.Binding.MvxBindingMode (namespace MvvmCross.Binding).
namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }
}
