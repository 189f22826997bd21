/*
 * Backs a template selection dialog in which the entry with Id 0 can hold a new name typed by the
 * user, while the other entries are existing templates. Selecting an entry switches a rename entry
 * between its placeholder and its input box, and the Focus, LoseFocus and Name members move
 * selection onto or off the Id 0 entry. OK fills the result with the selected entry. For a rename
 * entry, it refuses an empty name or one already used by a template in ITemplateManager and shows
 * the error text instead of closing.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class TemplateSelectionDialogEntryViewModel : BasePickerDialogEntryViewModel
    {
        public int Id { get; set; }

        public int TemplateColor { get; set; }

        public bool ShowColor { get; set; }

        public bool Rename { get; set; }

        /// <summary>
        /// Setting selection also refreshes ShowPlaceHolder and ShowInputBox, because for a rename
        /// entry the two swap: an unselected entry shows the placeholder and a selected one shows
        /// the input box.
        /// </summary>
        public override bool IsSelected
        {
            get => base.IsSelected;
            set
            {
                base.IsSelected = value;
                RaisePropertyChanged(() => ShowPlaceHolder);
                RaisePropertyChanged(() => ShowInputBox);
            }
        }

        public bool ShowPlaceHolder => Rename && !IsSelected;

        public bool ShowInputBox => Rename && IsSelected;

        public bool Matchname { get; set; }

        public string Placeholdertext => Strings.UI_BC_PLACEHOLDERTEXT;

        public TemplateSelectionDialogEntryViewModel()
        {
            ShowColor = Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasShowTemplateColorInListFeature;
        }
    }

    public class TemplateSelectionDialogResult : BasePickerDialogResult<TemplateSelectionDialogEntryViewModel>
    {
    }

    public class TemplateSelectionDialogViewModel : BasePickerDialogViewModel<TemplateSelectionDialogEntryViewModel, TemplateSelectionDialogResult>
    {
        /// <summary>
        /// The getter always returns true, so the button stays enabled whatever is written; the
        /// setter still passes values on to the base.
        /// </summary>
        public override bool OKEnabled
        {
            get
            {
                return true;
            }
            set
            {
                base.OKEnabled = value;
            }
        }

        public override ICommand EntryClickCommand
        {
            get
            {
                return new MvxCommand<TemplateSelectionDialogEntryViewModel>(EntryClick);
            }
        }

        /// <summary>
        /// LoseFocus runs first and deselects the Id 0 entry; then the previous selection is
        /// cleared before the clicked entry becomes SelectedEntry.
        /// </summary>
        protected override void EntryClick(TemplateSelectionDialogEntryViewModel entry)
        {
            LoseFocusCommand.Execute(null);
            if (SelectedEntry != null)
            {
                SelectedEntry.IsSelected = false;
            }
            SelectedEntry = entry;
            SelectedEntry.IsSelected = true;
            OKEnabled = true;
            RaisePropertyChanged(() => EntryClickCommand);
        }

        protected override void OK()
        {
            // An existing Result is updated in place rather than replaced.
            if (Result != null)
            {
                Result.SelectedEntry = SelectedEntry;
            }
            else
            {
                Result = new TemplateSelectionDialogResult
                {
                    SelectedEntry = SelectedEntry,
                };
            }
            if (SelectedEntry.Rename)
            {
                // Compares exact names against every known template. For example, typing a name
                // equal to an existing template's sets the error flag and keeps the dialog open.
                if (string.IsNullOrEmpty(Result.SelectedEntry.Name) ||
                   Mvx.IoCProvider.Resolve<ITemplateManager>().AllTemplates.Where(r => r.Name == Result.SelectedEntry.Name).Count() > 0)
                {
                    _templateerror = true;
                    RaisePropertyChanged(() => Template_Error);
                    // Raising _hideerror and _templateerror as well as Template_Error lets a
                    // binding on any of the three show the error.
                    RaisePropertyChanged(() => _hideerror);
                    RaisePropertyChanged(() => _templateerror);
                    return;
                }
            }
            base.OK();
        }

        public virtual string Template_ErrorMessage => Strings.UI_BC_TEMPLATEERROR;

        public virtual string Template_Error => _templateerror ? "Visible" : "Collapsed";

        public virtual bool _templateerror { get; set; }
        public virtual bool _hideerror => !_templateerror;

        public ICommand FocusCommand
        {
            get { return new MvxCommand(Focus); }
        }
        /// <summary>
        /// Selects the Id 0 entry and makes it SelectedEntry while deselecting all others, then
        /// raises Listing so the list refreshes.
        /// </summary>
        private void Focus()
        {
            foreach (var item in Listing)
            {
                if (item.Id != 0)
                {
                    item.IsSelected = false;
                }
                else
                {
                    item.IsSelected = true;
                    SelectedEntry = item;
                }
            }
            RaisePropertyChanged(() => Listing);
        }


        public ICommand LoseFocusCommand
        {
            get { return new MvxCommand(LoseFocus); }
        }
        /// <summary>
        /// Deselects only the Id 0 entry and leaves SelectedEntry unchanged.
        /// </summary>
        private void LoseFocus()
        {
            foreach (var item in Listing)
            {
                if (item.Id == 0)
                {
                    item.IsSelected = false;
                }
            }
            RaisePropertyChanged(() => Listing);
        }

        /// <summary>
        /// Reads and writes the name of the Id 0 entry, and the getter returns null when no such
        /// entry exists. Setting it also selects that entry and deselects the others, but unlike
        /// Focus it does not change SelectedEntry.
        /// </summary>
        public string Name
        {
            get
            {
                return Listing.Where(item => item.Id == 0).Select(r => r.Name).FirstOrDefault();
            }
            set
            {
                foreach (var item in Listing)
                {
                    if (item.Id != 0)
                    {
                        item.IsSelected = false;
                    }
                    else
                    {
                        item.IsSelected = true;
                        item.Name = value;
                    }
                }
                RaisePropertyChanged(() => Listing);
                RaisePropertyChanged(() => Name);
            }
        }

    }
}
