/*
 * Declares the entry, result and dialog types for picking a template, all of which take their
 * behavior from the generic picker base. When constructed, each entry asks the user settings
 * manager whether template colors should show in the list.
 */
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class TemplatePickerDialogEntryViewModel : BasePickerDialogEntryViewModel
    {
        public int Id { get; set; }

        public int TemplateColor { get; set; }

        public bool ShowColor { get; set; }

        public TemplatePickerDialogEntryViewModel()
        {
            ShowColor = Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonHasShowTemplateColorInListFeature;
        }
    }

    public class TemplatePickerDialogResult : BasePickerDialogResult<TemplatePickerDialogEntryViewModel>
    {
    }

    public class TemplatePickerDialogViewModel : BasePickerDialogViewModel<TemplatePickerDialogEntryViewModel, TemplatePickerDialogResult>
    {
    }
}
