/*
 * Pairs the stop-track-version view model and result types with BaseDialogView and gives its
 * layout.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class StopTrackVersionDialogView : BaseDialogView<StopTrackVersionDialogViewModel, StopTrackVersionDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_stop_track_version;
    }
}
