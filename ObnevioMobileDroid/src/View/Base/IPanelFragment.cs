/*
 * A fragment's stack id, originating request, container layout, placement and hosting container.
 */
using MvvmCross.ViewModels;
using Android.Widget;

namespace Obnevio.Mobile.Droid.View.Base
{
    public interface IPanelFragment
    {
        string StackId { get; }
        MvxViewModelRequest Request { get; set; }
        FrameLayout Container { get; set; }
        FragmentPlacement Placement { get; set; }
        IFragmentContainer ParentContainer { get; set; }
    }
}
