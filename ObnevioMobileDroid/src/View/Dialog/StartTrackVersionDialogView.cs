/*
 * Pairs the start-track-version view model and result types with BaseDialogView and gives its
 * layout resource id.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class StartTrackVersionDialogView : BaseDialogView<StartTrackVersionDialogViewModel, StartTrackVersionDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_start_track_version;
    }
}
