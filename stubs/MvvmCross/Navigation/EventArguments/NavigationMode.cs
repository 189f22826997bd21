// Stands in for MvvmCross 6.4: MvvmCross.Navigation.EventArguments.NavigationMode (namespace MvvmCross.Navigation.EventArguments).
namespace MvvmCross.Navigation.EventArguments
{
    public enum NavigationMode
    {
        None,
        Show,
        Close
    }
}
