/*
 * Orientations a full-screen fragment allows: all, portrait, or landscape.
 */
namespace Obnevio.Mobile.Droid.View.Base
{
    public enum FullScreenFragmentOrientationSupport
    {
        All,
        Portrait,
        Landscape
    }
}
