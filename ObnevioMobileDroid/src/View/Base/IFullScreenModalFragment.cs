namespace Obnevio.Mobile.Droid.View.Base
{
    /// <summary>
    /// Marks a fragment that FragmentContainerView shows full screen as a modal, sliding in from
    /// the bottom (see FragmentContainerView.ShouldShowAsModal).
    /// </summary>
    public interface IFullScreenModalFragment
    {
    }
}
