/*
 * Host contract that decides, from a view-model request, whether to intercept it, where and how to
 * show the fragment, and how to close it.
 */
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Droid.View.Base
{
    public interface IFragmentContainer
    {
        bool ShouldIntercept(MvxViewModelRequest request);
        bool TryShowFragment(MvxViewModelRequest request);
        bool ShowDialogFragment(MvxViewModelRequest request);
        FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request);
        void CloseFragment(BaseFragment fragment);
    }
}
