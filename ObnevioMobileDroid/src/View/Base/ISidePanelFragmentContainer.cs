/*
 * Fragment container that also reports, hides and shows side-panel stacks by id.
 */
namespace Obnevio.Mobile.Droid.View.Base
{
    public interface ISidePanelFragmentContainer : IFragmentContainer
    {
        bool IsSidePanelFragmentContainerShowing { get; }
        void HideSidePanelFragments();
        string VisibleSidePanelStackId { get; }
        void ShowSidePanelFragmentByStackId(string stackId);
    }
}
