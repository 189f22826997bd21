/*
 * Lets the user link one entry to another with a chosen relation type and optional custom
 * key/value properties. Prepare stores the navigation parameter, and Initialize passes it to
 * OldInit, which takes the source entry's metadata from the manager's cache or builds it, records
 * both entry ids, and navigates back if the metadata reports an error. BrowseCommand replaces the
 * target through a document picker, ShowRelationListCommand picks the relation, and AddCommand
 * appends editable property rows. SaveCommand checks those rows, stores one link-add change on the
 * metadata, saves it, unlocks the entry, refreshes its links and goes back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using static Obnevio.Mobile.Core.Network.Metadata.UpdateMetadataRequest.MetadataChanges;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    /// <summary>
    /// Carries the two entry ids; OldInit loads nothing unless both are greater than zero.
    /// </summary>
    public class CreateLinkViewModelParameter : ContentViewModelParameter
    {
        public int EntryId { get; set; }
        public int TargetEntryId { get; set; }
    }

    public class CreateLinkViewModel : ContentViewModel, IMvxViewModel<CreateLinkViewModelParameter>
    {
        /// <summary>
        /// Held from Prepare until Initialize; OldInit dereferences it, so Prepare must run first.
        /// </summary>
        private CreateLinkViewModelParameter _createLinkViewModelParameter;

        private int _sourceEntryId;
        public int SourceEntryId
        {
            get
            {
                return _sourceEntryId;
            }
            set
            {
                _sourceEntryId = value;
            }
        }


        private int _targetEntryId;
        public int TargetEntryId
        {
            get
            {
                return _targetEntryId;
            }
            set
            {
                // TargetEntry and TargetFileName are both computed from this id, so they are
                // raised here to refresh the UI after a browse selection.
                _targetEntryId = value;
                RaisePropertyChanged(() => TargetEntry);
                RaisePropertyChanged(() => TargetFileName);
            }
        }

        /// <summary>
        /// Both entries are looked up through the entry manager on every read and never cached in
        /// this class.
        /// </summary>
        public Entry SourceEntry { get => Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_sourceEntryId); }
        public Entry TargetEntry { get => Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_targetEntryId); }

        /// <summary>
        /// Stays null until OldInit assigns it; SaveCommand uses it without a null check.
        /// </summary>
        private Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata _metadata;

        public List<LinksRelation> LinksTypes
        {
            // Rebuilt on every read, giving two rows per link type: one in the defined direction
            // and one with the names swapped. For a type with sourceName A and targetName B, the
            // rows are (A, B, isSource true) and (B, A, isSource false), sharing id and
            // description.
            get
            {
                List<LinksRelation> relations = new List<LinksRelation>();
                foreach (int key in Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes.Keys)
                {
                    relations.Add(new LinksRelation()
                    {
                        description = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].description,
                        isSource = true,
                        sourceName = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].sourceName,
                        targetName = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].targetName,
                        id = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].id
                    });
                    relations.Add(new LinksRelation()
                    {
                        description = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].description,
                        isSource = false,
                        sourceName = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].targetName,
                        targetName = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].sourceName,
                        id = Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[key].id
                    });
                }
                return relations;
            }
        }

        private LinksRelation _linkType;

        public System.Collections.ObjectModel.ObservableCollection<CustomProperty> CustomPropertiesList { get; set; } = new System.Collections.ObjectModel.ObservableCollection<CustomProperty>();

        /// <summary>
        /// Filled by SaveCommand from the property rows and passed to the link change.
        /// </summary>
        public Dictionary<string, string> ToSet { get; set; } = new Dictionary<string, string>();

        public void Prepare(CreateLinkViewModelParameter parameter)
        {
            _createLinkViewModelParameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_createLinkViewModelParameter);
        }

        public void OldInit(CreateLinkViewModelParameter p)
        {
            // Returning here leaves both ids at zero and _metadata null.
            if (p.EntryId <= 0 || p.TargetEntryId <= 0)
            {
                return;
            }
            if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(p.EntryId))
            {
                _metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[p.EntryId];
            }
            else
            {
                // The entry is resolved from the parameter, since _sourceEntryId is only assigned
                // below.
                _metadata = new Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(p.EntryId),
                    MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE | MetadataFlags.FETCH_CHECKOUTDETAIL);
            }

            SourceEntryId = p.EntryId;
            TargetEntryId = p.TargetEntryId;

            // A new Metadata object is never null, so only a null value stored in the cache
            // reaches this return.
            if (_metadata == null)
            {
                return;
            }

            _metadata.HideRulesError = false;

            // The error is shown, and its dialog callback navigates away from this view.
            if (_metadata.HasError)
            {
                ShowError(_metadata.Error, result =>
                {
                    Back();
                    return;
                });
            }
        }

        public string Title { get => Strings.UI_CREATE_LINK; }
        public string RelationText { get => Strings.UI_RELATION_TYPE; }
        public LinksRelation LinkDefinition
        {
            get
            {
                return _linkType;
            }
            set
            {
                _linkType = value;
                RaisePropertyChanged(() => Relation);
            }
        }
        /// <summary>
        /// Shows the chosen relation's sourceName, and is raised each time LinkDefinition is set.
        /// </summary>
        public string Relation
        {
            get
            {
                return LinkDefinition.sourceName;
            }
        }

        public string TargetFileName { get => TargetEntry.Entity.Name; }
        public string BrowseText { get => Strings.UI_BROWSEBUTTON; }
        public string AddPropertyText { get => Strings.UI_ADD_CUSTOM_PROPERTY; }

        public bool ShouldShowTargetFileName { get => true; }
        public bool ShouldShowRelationText { get => LinksTypes.Count > 0; }
        /// <summary>
        /// The custom property area appears only when link types exist and both server-version
        /// flags from user settings are true.
        /// </summary>
        public bool ShouldShowCustomProperty { get => LinksTypes.Count > 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsServerVersion103AndUp && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp; }

        /// <summary>
        /// Each new row starts empty and in edit mode; its delete action removes that row from
        /// CustomPropertiesList.
        /// </summary>
        public ICommand AddCommand => new MvxCommand(() =>
        {
            CustomPropertiesList.Add(new CustomProperty()
            {
                IsNew = true,
                IsEditing = true,
                Originalkey = "",
                Originalvalue = "",
                Propertykey = "",
                Propertyvalue = "",
                DeletePropertyCellAction = (obj) =>
                {
                    CustomPropertiesList.Remove(obj);
                }
            });
        });
        /// <summary>
        /// Checks the rows, then sends exactly one link-add change through the metadata save.
        /// </summary>
        public ICommand SaveCommand => new MvxCommand(() =>
        {
            // With no relation chosen, the command does nothing and shows no message.
            if (LinkDefinition == null)
            {
                return;
            }
            HashSet<string> hashSet = new HashSet<string>();
            // ToSet is cleared, not replaced; the dictionary handed to LinkChangeInfo is this same
            // instance.
            ToSet.Clear();
            foreach (CustomProperty item in CustomPropertiesList)
            {
                // A key or value that is null or only whitespace stops the save with an error.
                // Rows added to ToSet before that row stay in it until the next save clears it.
                if (item.Propertykey == null || item.Propertykey.Trim().Length == 0 || item.Propertyvalue == null || item.Propertyvalue.Trim().Length == 0)
                {
                    ShowError(new Obnevio.Mobile.Core.Model.Error(Strings.MSG_CUSTOM_PROPERTY_CAN_NOT_EMPTY));
                    return;
                }
                // Keys are compared exactly as typed, without trimming and with case, so "a" and "
                // a" count as different keys. The check lets a duplicate show a message before
                // ToSet.Add would reject it.
                if (hashSet.Contains(item.Propertykey))
                {
                    ShowError(new Obnevio.Mobile.Core.Model.Error(Strings.MSG_DUP_CUSTOM_KEY));
                    return;
                }
                hashSet.Add(item.Propertykey);
                ToSet.Add(item.Propertykey, item.Propertyvalue);
            }

            // The direction is carried by isSource, while sourceId and targetId always keep the
            // entry ids held by this view model.
            LinkChangeInfo item3 = new LinkChangeInfo
            {
                linkTypeID = LinkDefinition.id,
                description = LinkDefinition.description,
                isSource = LinkDefinition.isSource,
                toSet = ToSet,
                sourceId = SourceEntryId,
                targetId = TargetEntryId,
                type = (int)LinkChangeType.Add
            };
            List<LinkChangeInfo> list = new List<LinkChangeInfo>();
            list.Add(item3);
            // Replaces any earlier pending link changes on this metadata with the single new one.
            _metadata.LinksChange = list;

            // On success, the entry is unlocked, its links are refetched, and Back is called on
            // the main thread. On error, the entry is only unlocked and the view stays open.
            _metadata.SaveEntryMetadataAsync(() =>
            {
                _metadata.Entry.UnLockEntry(suc =>
                {
                    _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_LINKS);
                    InvokeOnMainThread(() =>
                    {
                        Back();
                    });
                });
            }, error =>
            {
                _metadata.Entry.UnLockEntry(suc =>
                {
                });
            }, false);
        });

        public ICommand BrowseCommand => new MvxCommand(() =>
        {
            // The picker needs a presenter; without one the command does nothing.
            if (DialogViewPresenter == null)
            {
                return;
            }

            FolderPickerDialogViewModel dialog = new FolderPickerDialogViewModel()
            {
                Action = FolderPickerAction.SelectDoc,
                ProhibitedEntryIDs = null,
                RecursiveProhibitedEntryIDs = null,
                RequireCreateDocumentRight = false,
                RequireCreateFolderRight = false,
                CanMove = false,
                CanCopy = false,
                OKEnabled = true
            };

            // Reuses the listing of the current folder, sets its parent if it is missing, and
            // starts its first page download if it is not initialized, all before the dialog is
            // bound to it.
            string listingID = FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID);
            FolderListing listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(listingID);
            if (listing.ParentEntry == null)
            {
                listing.ParentEntry = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder;
            }
            if (!listing.Initialized)
            {
                listing.DownloadPage(0);
            }

            dialog.Init(new EntryListingViewModelParameter() { ListingID = listingID, ShowDocument = true, ShowFolder = true });
            DialogViewPresenter.ShowDialog<FolderPickerDialogResult>(dialog, result =>
            {
                if (!result.IsCanceled)
                {
                    int selectedEntryId = result.Document.Entity.EntryID;
                    // Setting the property, not the field, raises the target name refresh.
                    TargetEntryId = selectedEntryId;
                }
            });
        });

        public ICommand ShowRelationListCommand => new MvxCommand(() =>
        {
            if (DialogViewPresenter == null)
            {
                return;
            }

            // The list shows each row's targetName, but the selection is matched against
            // sourceName, and the first match wins. For a type A/B the items are "B" then "A".
            // Picking "B" selects the swapped row (source B, isSource false), so Relation then
            // shows the text that was picked.
            List<string> items = new List<string>();
            foreach (var item in LinksTypes)
            {
                items.Add(item.targetName);
            }

            DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel(items) { Title = Strings.UI_LINK_RELATION }, result =>
            {
                if (!result.IsCanceled)
                {
                    string selectedText = result.SelectedItem.ItemText;
                    foreach (var item in LinksTypes)
                    {
                        if (item.sourceName.Equals(selectedText))
                        {
                            LinkDefinition = item;
                            break;
                        }
                    }
                }
            });
        });
    }



    /// <summary>
    /// One direction of a link type: isSource is true when sourceName and targetName keep the
    /// defined order, and false when they are swapped.
    /// </summary>
    public class LinksRelation
    {
        public bool isSource { get; set; }
        public int id { get; set; }
        public string sourceName { get; set; }
        public string targetName { get; set; }
        public string description { get; set; }
        public LinksRelation()
        { }
    }
}
