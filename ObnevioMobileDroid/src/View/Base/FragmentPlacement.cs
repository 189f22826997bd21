/*
 * Where a fragment is shown: panels, full screen, dialog, sides.
 */
namespace Obnevio.Mobile.Droid.View.Base
{
    public enum FragmentPlacement
    {
        Sidepanel,
        FullScreen,
        EmbeddedFullScreen,
        Dialog,
        Left,
        Right
    }
}
