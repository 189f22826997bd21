// Stands in for MvvmCross 6.4: MvvmCross.UI.MvxVisibility (namespace MvvmCross.UI).
namespace MvvmCross.UI
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }
}
