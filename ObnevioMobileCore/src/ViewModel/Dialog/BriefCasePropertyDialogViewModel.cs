/*
 * Edits the settings of a new briefcase held in a BriefCaseResult supplied by the caller. Bound
 * properties read and write its fields directly, and the same object becomes the dialog result on
 * OK. Browse opens a folder picker over the current folder's listing and stores the chosen
 * folder's path for display and its ID in the result. ShowVolumePicker opens a list picker of the
 * user's volumes and writes the chosen text back through VolumeName. Volume names come from the
 * user settings manager, which is resolved from the IoC container on each access.
 */
using System.Linq;
using MvvmCross.Commands;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class BriefCaseResult : BaseDialogResult
    {
        /// <summary>
        /// Set from the folder chosen in Browse.
        /// </summary>
        public int ParentFolderID;
        public bool MergeFolder;
        public bool IgnoreField;
        /// <summary>
        /// Holds the volume's display text, not its key.
        /// </summary>
        public string Volume;
    }

    public class BriefCasePropertyDialogViewModel : BaseDialogViewModel<BriefCaseResult>
    {
        /// <summary>
        /// Holds the caller's object itself, so edits made through the dialog change the caller's
        /// instance too.
        /// </summary>
        public BriefCaseResult Property { get; set; }
        public string _FolderPath { get; set; }
        public BriefCasePropertyDialogViewModel(BriefCaseResult setup)
        {
            Property = setup;
            Title = Resources.Strings.UI_NEW_BRIEFCASE;
            Folder = Resources.Strings.UI_TITLE_FOLDER;
            Volume = Resources.Strings.UI_PROPERTY_VOLUMN;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void OK()
        {
            // The edited setup object itself becomes the result passed to the callback.
            Result = Property;
            base.OK();
        }

        //Browser props
        public virtual string Path_Text
        {
            get
            {
                // Display text only; Browse stores the folder ID in Property separately.
                return _FolderPath;
            }
            set
            {
                _FolderPath = value;
                RaisePropertyChanged(() => Path_Text);
            }
        }
        //Volume props
        public List<string> VolumeList
        {
            get
            {
                // Resolved and copied into a new list on each read.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>()
                    .GetVolumeNames().ToList();
            }

        }
        public string VolumeName
        {
            get
            {
                return Property.Volume;
            }
            set
            {
                // Null values are ignored, so a null selection keeps the previous volume.
                if (value != null)
                {
                    Property.Volume = value;
                    RaisePropertyChanged(() => VolumeName);
                }
            }
        }
        public virtual string BrowseText
        {
            get
            {
                return Resources.Strings.UI_BROWSEBUTTON;
            }
            // The value is discarded because the text is fixed; the setter only raises change
            // notification.
            set
            {
                RaisePropertyChanged(() => BrowseText);
            }
        }
        public virtual bool CheckBox1
        {
            get
            {
                return Property.MergeFolder;
            }
            set
            {
                Property.MergeFolder = value;
                RaisePropertyChanged(() => CheckBox1);
            }
        }

        public virtual string CheckBoxString1
        {
            get
            {
                return Resources.Strings.UI_BF_MERGEFOLDER;
            }
            set
            {
                RaisePropertyChanged(() => CheckBoxString1);
            }
        }
        public System.Windows.Input.ICommand BrowseCommand => new MvxCommand(Browse);

        public void Browse()
        {
            OnCloseView(false, false);
            FolderPickerDialogViewModel dialog = new FolderPickerDialogViewModel
            {
                Action = FolderPickerAction.NewDoc,
                RequireCreateFolderRight = true,
                OKEnabled = true
            };
            // The listing ID is derived from the current folder, so the picker starts at that
            // folder.
            string listingID = FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID);
            // Fetched with a name-ascending sort.
            FolderListing folderListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing
                <FolderListing>(listingID, false, true, null, Model.BusinessLayer.Listing.Forms.SortType.Name_Asc_Repo);
            // Uses the current folder as the parent entry when the listing has none.
            if (folderListing.ParentEntry == null)
            {
                folderListing.ParentEntry = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder;
            }
            // Starts loading the first page only when the listing has no data yet.
            if (!folderListing.Initialized)
            {
                folderListing.DownloadPage(0);
            }
            dialog.Init(new EntryListingViewModelParameter
            {
                ListingID = listingID,
                ShowDocument = false,
                ShowFolder = true
            });

            // A cancelled pick leaves both the shown path and ParentFolderID unchanged.
            DialogViewPresenter.ShowDialog(dialog, result =>
            {
                if (!result.IsCanceled)
                {
                    Path_Text = result.Folder.FullPath;
                    Property.ParentFolderID = result.Folder.Entity.EntryID;
                }
            });
        }

        //Change Volume

        public System.Windows.Input.ICommand VolumeCommand => new MvxCommand(ShowVolumePicker);
        private void ShowVolumePicker()
        {
            // Each volume becomes an item whose ID is the key and whose text is the value, and the
            // item matching the current VolumeName starts selected. Example: volumes {1:"Main",
            // 2:"Archive"} with VolumeName "Archive" preselect the second item.
            DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel
            {
                Items = (Mvx.IoCProvider.Resolve<IUserSettingsManager>()
                    .GetVolumes().Select(kvp => new ListPickerDialogItem
                    {
                        ItemId = kvp.Key,
                        ItemText = kvp.Value,
                        IsSelected = kvp.Value == VolumeName
                    })).ToList(),
                Title = Resources.Strings.UI_VOLUME
            }, result =>
            {
                // Only the item text is kept. It goes through the VolumeName setter so that
                // bindings update.
                if (!result.IsCanceled)
                {
                    VolumeName = result.SelectedItem.ItemText;
                }
            });
        }
    }
}
