/*
 * Decides whether an entry id should be shown and returns the top, top-left and top-right view
 * models.
 */
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.Util
{
    public interface IViewModelUtil
    {
        bool ShouldShowEntry(int entryId);
        IMvxViewModel GetTopRightViewModel();
        IMvxViewModel GetTopLeftViewModel();
        IMvxViewModel GetTopViewModel();
    }
}
