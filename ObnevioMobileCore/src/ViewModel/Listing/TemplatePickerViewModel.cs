/*
 * Lets the user pick a template for an entry and publishes the choice. Prepare stores the entry
 * id, and Initialize calls OldInit. OldInit looks up the entry's cached metadata and builds rows:
 * a "no template" row with Id 0, then every template. It marks the currently assigned row and uses
 * that row for both the initial scroll position and SelectedEntry. Clicks move the selection flag.
 * Save publishes a ChooseTemplatesMessage with the selected Id and goes back.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    using Metadata = Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata;
    public class TemplatePickerViewModelParameter
    {
        /// <summary>
        /// Key into the metadata cache for the entry whose template is being chosen.
        /// </summary>
        public int EntryId { get; set; }
    }

    public class TemplatePickerViewModel : ContentViewModel, IMvxViewModel<TemplatePickerViewModelParameter>
    {
        private Metadata _metadata;
        private Fields _fields;
        /// <summary>
        /// The row currently flagged IsSelected; EntryClick keeps at most one row flagged.
        /// </summary>
        public TemplatePickerDialogEntryViewModel SelectedEntry = null;

        private TemplatePickerViewModelParameter _parameter = null;

        public List<TemplatePickerDialogEntryViewModel> Listing { get; set; }

        public int InitialScrollPosition { get; set; }

        public TemplatePickerViewModel(IMvxNavigationService navigationService = null) : base(navigationService) {}

        public void Prepare(TemplatePickerViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        public void OldInit(TemplatePickerViewModelParameter p)
        {
            // When the entry is not cached, OldInit stops here. Listing and SelectedEntry stay
            // null, so Save does nothing.
            _metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(p.EntryId) ? Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[p.EntryId] : null;
            if (_metadata == null)
            {
                return;
            }

            _fields = _metadata.Fields;

            // Row Id 0 stands for no template and is preselected when no template is assigned.
            Listing = new List<TemplatePickerDialogEntryViewModel> 
            {
                new TemplatePickerDialogEntryViewModel
                {
                    Name = Strings.UI_NO_TEMPLATE_ASSIGNED,
                    Id = 0,
                    ShowColor = false,
                    IsSelected = _fields.TemplateFields == null
                }
            };
            var templateList = Mvx.IoCProvider.Resolve<ITemplateManager>().AllTemplates;

            // Only the first template is checked. With four templates and a first name of "",
            // GetRange(1, 3) keeps the other three.
            if (templateList.Count > 0 && string.IsNullOrEmpty(templateList[0].Name))
            {
                templateList = templateList.GetRange(1, templateList.Count - 1);
            }

            Listing.AddRange(templateList.Select(t => new TemplatePickerDialogEntryViewModel
            {
                Name = t.Name,
                Id = t.ID,
                TemplateColor = t.TemplateColor,
                IsSelected = _metadata.Fields.TemplateFields != null && _metadata.Fields.TemplateFields.ID == t.ID
            }));

            // With nothing selected, FirstOrDefault gives null and IndexOf returns -1, which is
            // reset to 0. Index 0 always exists because the no-template row is added first.
            InitialScrollPosition = Listing.IndexOf(Listing.FirstOrDefault(item => item.IsSelected));
            if (InitialScrollPosition < 0)
            {
                InitialScrollPosition = 0;
            }

            SelectedEntry = Listing[InitialScrollPosition];


        }

        public virtual ICommand EntryClickCommand
        {
            get
            {
                // Each read builds a new command instance.
                return new MvxCommand<TemplatePickerDialogEntryViewModel>(EntryClick);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new MvxCommand(SaveTemplate);
            }
        }

        private void SaveTemplate()
        {
            if (SelectedEntry == null)
            {
                return;
            }
            var tempPicked = new ChooseTemplatesMessage(this)
                {
                    SelectedEntryId = SelectedEntry.Id
                };
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(tempPicked);
            // The message is published before navigating back, so subscribers get the choice while
            // this screen is closing.
            BackCommand.Execute(null);
        }

        protected void EntryClick(TemplatePickerDialogEntryViewModel entry)
        {
            // Clears the old flag so the previous row no longer shows as selected.
            if (SelectedEntry != null)
            {
                SelectedEntry.IsSelected = false;
            }
            SelectedEntry = entry;
            SelectedEntry.IsSelected = true;
        }
    }
}
