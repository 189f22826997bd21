/*
 * An empty view-model class with no members, base type or behavior.
 */
namespace Mobile_Core.ViewModel.Dialog
{
    public class ObnevioSearchDialogViewModel
    {
    }
}
