/*
 * Panel show modes: as root, or appended to the same stack.
 */
namespace Obnevio.Mobile.Droid.View.Base
{
    public enum PanelViewShowMode
    {
        Root,
        AppendIfSameStack
    }
}
