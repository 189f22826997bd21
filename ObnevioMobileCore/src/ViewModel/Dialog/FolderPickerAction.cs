/*
 * Actions a folder picker dialog is opened for, Move through Restore.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum FolderPickerAction
    {
        Move,
        Copy,
        NewDoc,
        MoveOrCopy,
        PickDoc,
        SelectDoc,
        Restore
    }
}
