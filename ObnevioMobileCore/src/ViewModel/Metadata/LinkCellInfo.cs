/*
 * View model for one link between the current entry and a target entry, and for the custom
 * key/value properties stored on that link. start copies CustomDict into editable CustomProperty
 * cells. The edit, save and delete commands turn the cells into a single LinkChangeInfo set on the
 * shared Metadata. SaveEntryMetadataAsync then sends that change, the entry is unlocked and its
 * metadata fetched again. Metadata must be set before the version-gated flags are read, because
 * each flag reads _metadata.VersionNum. ToSet and ToRemove are shared by the cells' delete actions
 * and the save, and are cleared only after a successful save.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using static Obnevio.Mobile.Core.Network.Metadata.UpdateMetadataRequest.MetadataChanges;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using Newtonsoft.Json;
using Error = Obnevio.Mobile.Core.Model.Error;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class LinkCellInfo : BaseViewModel
    {

        private bool _isEditing = false;

        private EntryLinkInfo _entryLinkInfo;

        private Model.BusinessLayer.Metadata.Metadata _metadata;

        private int _targetEntryId;

        public System.Collections.Generic.Dictionary<string, string> CustomDict { get; set; }

        public Model.BusinessLayer.Entry entry { get; set; }

        public Model.BusinessLayer.Entry TargetEntry { get; set; } = null;

        public System.Action RefreshLinkList { get; set; }

        public Model.BusinessLayer.Metadata.Metadata Metadata
        {
            get => _metadata;
            set
            {
                // The four gating flags all depend on _metadata, so each is re-raised whenever it
                // is replaced.
                _metadata = value;
                RaisePropertyChanged(() => FileNameClickEnabled);
                RaisePropertyChanged(() => CanEdit);
                RaisePropertyChanged(() => CanDelete);
                RaisePropertyChanged(() => ShouldShowMoreMenu);
            }
        }

        public ObservableCollection<CustomProperty> CustomPropertiesList { get; set; } = new ObservableCollection<CustomProperty>();

        public int EntryId { get; set; } = 0;

        public int TargetEntryId
        {
            get => _targetEntryId;
            set
            {
                _targetEntryId = value;
                // Setting the id resolves the entry at once through IEntryManager, so TargetEntry
                // and the file-name bindings change together with the id.
                TargetEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(TargetEntryId, null);
                RaisePropertyChanged(() => TargetEntryId);
                RaisePropertyChanged(() => TargetEntry);
                RaisePropertyChanged(() => ShouldShowFileName);
                RaisePropertyChanged(() => FileName);
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                RaisePropertyChanged(() => IsEditing);
            }
        }

        public bool ShouldShowFileName => TargetEntry != null;

        /// <summary>
        /// VersionNum 0 is the only case in which the menu, edit, delete and file-name click are
        /// offered. The menu flag needs nothing else, so it can show with no items when the user
        /// lacks the privilege.
        /// </summary>
        public bool ShouldShowMoreMenu => _metadata.VersionNum == 0;

        /// <summary>
        /// Editing also needs the EntryLink privilege and both server and WS version checks to
        /// pass, while deleting needs only the privilege.
        /// </summary>
        public bool CanEdit => _metadata.VersionNum == 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.EntryLink) && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsServerVersion103AndUp && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp;

        public bool CanDelete => _metadata.VersionNum == 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.EntryLink);

        public bool FileNameClickEnabled => _metadata.VersionNum == 0;

        public EntryLinkInfo EntryLinkInfo
        {
            get => _entryLinkInfo;
            set => _entryLinkInfo = value;
        }

        public string FileName
        {
            get
            {
                // A non-empty name is returned directly. Otherwise the name is returned only if
                // the entry manager still holds the id, and an empty string is returned when it
                // does not.
                if (TargetEntry.Entity.Name != null && TargetEntry.Entity.Name.Length > 0)
                {
                    return TargetEntry.Entity.Name;
                }

                if (Mvx.IoCProvider.Resolve<IEntryManager>().ContainsEntry(TargetEntryId, null))
                {
                    return TargetEntry.Entity.Name;
                }
                return "";
            }
        }

        public string FolderPathText => Strings.UI_FOLDER_PATH;

        public string FolderPath {
            get;
            set;
         }

        public string RelationText => Strings.UI_RELATION_TYPE;

        public string Relation
        {
            get;
            set;
        }

        public string ReverseRelationText => Strings.UI_REVERSE_RELATION;

        public string ReverseRelation {
            get;
            set;
        }

        public string AddPropertyText => Strings.ADD_CUSTOM_PROPERTY;
        public string SaveText => Strings.UI_SAVE;

        public string CancelText => Strings.UI_CANCEL;

        public string EditText => Strings.UI_EDITS;

        public string DeleteText => Strings.UI_DELETE;

        /// <summary>
        /// ToRemove collects the original keys to drop, from renamed keys and from deleted cells.
        /// ToSet holds the keys to write and their values.
        /// </summary>
        private List<string> _propertyKeySet = new List<string>();

        public List<string> ToRemove { get; set; } = new List<string>();

        public Dictionary<string, string> ToSet { get; set; } = new Dictionary<string, string>();

        public ICommand MasterOpenTargetEntryCommand { get; set; }

        public ICommand OpenTargetEntryCommand
        {
            get
            {
                // A new command is built on every read. It hands this cell to the command owner,
                // which decides how to open TargetEntry.
                return new MvxCommand(() =>
                {
                    MasterOpenTargetEntryCommand?.Execute(this);
                });
            }
        }

        public ICommand DeleteCommand => new MvxCommand(() =>
        {
            var message = Strings.MSG_DELETE_LINK;
            // The delete runs only inside the confirm callback, and only when the dialog was not
            // cancelled.
            DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel() { Title = Strings.UI_CONFIRM, Message = message }, result => {
                if (!result.IsCanceled)
                {
                    // Source and target follow the link's direction. If this entry is the source
                    // with EntryId 5 and TargetEntryId 9, then sourceId is 5 and targetId is 9.
                    // Otherwise the two are swapped. Type 1 with remove set marks the link itself
                    // for deletion.
                    LinkChangeInfo newLink = new LinkChangeInfo()
                    {
                        linkId = _entryLinkInfo.Id,
                        linkTypeID = _entryLinkInfo.LinkTypeId,
                        sourceId = _entryLinkInfo.IsSource ? EntryId : TargetEntryId,
                        targetId = _entryLinkInfo.IsSource ? TargetEntryId : EntryId,
                        description = _entryLinkInfo.Description,
                        type = 1,
                        isSource = _entryLinkInfo.IsSource,
                        remove = true
                    };

                    List<LinkChangeInfo> linkListToSet = new List<LinkChangeInfo>();
                    linkListToSet.Add(newLink);
                    _metadata.LinksChange = linkListToSet;
                    // On success the entry is unlocked and links, fields, tags, properties and
                    // signature are fetched again, and only then are the pending sets cleared. On
                    // failure the entry is only unlocked, so pending changes stay.
                    _metadata.SaveEntryMetadataAsync(() => {
                        _metadata.Entry.UnLockEntry(suc =>
                        {
                            _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                            ToSet.Clear();
                            ToRemove.Clear();
                        }, null);
                    }, error => {
                        _metadata.Entry.UnLockEntry(suc =>
                        {
                        }, null);
                    }, false);
                }
            });
            // These two lines sit outside the dialog callback, so they do not wait for the
            // confirmation or for the save to finish.
            IsEditing = false;
            RefreshLinkList?.Invoke();
        });

        /// <summary>
        /// Edit mode is turned on for the whole cell and for each property cell already listed.
        /// </summary>
        public ICommand EditCommand => new MvxCommand(() =>
        {
            IsEditing = true;
            foreach (CustomProperty cell in CustomPropertiesList)
            {
                cell.IsEditing = true;
            }
        });

        public ICommand CancelCommand => new MvxCommand(() =>
        {      
            // Cancel discards nothing locally. It relies on the list owner rebuilding the cells.
            RefreshLinkList?.Invoke();
        });

        public ICommand SaveCommand => new MvxCommand(() =>
        {
            HashSet<string> hashSet = new HashSet<string>();
            // ToSet is rebuilt from the cells on every save. ToRemove is not cleared here, so keys
            // removed through cell delete actions are kept.
            ToSet.Clear();

            foreach(CustomProperty prop in CustomPropertiesList)
            {
                // Keys and values that are blank after trimming stop the save, but the untrimmed
                // key is what is checked for duplicates and stored. So "a" and "a " count as
                // different keys.
                if(prop.Propertykey == null || prop.Propertykey.Trim().Length == 0 || prop.Propertyvalue == null || prop.Propertyvalue.Trim().Length == 0)
                {
                    ShowError(new Error(Strings.MSG_CUSTOM_PROPERTY_CAN_NOT_EMPTY));
                    return;
                }

                // The HashSet uses the default comparer, so "Key" and "key" both pass. Validation
                // stops at the first bad cell, after ToSet has already been cleared.
                if(hashSet.Contains(prop.Propertykey))
                {
                    ShowError(new Error(Strings.MSG_DUP_CUSTOM_KEY));
                    return;
                }
                
                hashSet.Add(prop.Propertykey);

                if(prop.IsNew == true){
                    // ToSet is emptied when the save starts and duplicate keys stop it above, so
                    // each key is added once.
                    ToSet.Add(prop.Propertykey, prop.Propertyvalue);
                }else if(prop.Propertykey == prop.Originalkey && prop.Propertyvalue != prop.Originalvalue){
                    // An unchanged key with a new value is written in place. A cell whose key and
                    // value are both unchanged adds nothing.
                    ToSet.Add(prop.Propertykey, prop.Propertyvalue);
                }else if(prop.Propertykey != prop.Originalkey) {
                    // A renamed key is written under the new key and the old one is queued for
                    // removal. For example, renaming "a"→"b" with value "x" gives ToSet {b: x} and
                    // ToRemove [a].
                    ToSet.Add(prop.Propertykey, prop.Propertyvalue);
                    ToRemove.Add(prop.Originalkey);
                }
            }

            // Type 0 marks an update of the link's properties rather than a removal.
            LinkChangeInfo newLink = new LinkChangeInfo() 
            { 
                linkId = EntryLinkInfo.Id,
                linkTypeID = EntryLinkInfo.LinkTypeId,
                toRemove = ToRemove,
                toSet = ToSet,
                description = EntryLinkInfo.Description,
                type = 0
            };

            List<LinkChangeInfo> linkListToSet = new List<LinkChangeInfo>();
            linkListToSet.Add(newLink);
            _metadata.LinksChange = linkListToSet;
            _metadata.SaveEntryMetadataAsync(() => {
                _metadata.Entry.UnLockEntry(suc => {
                    _metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                    ToSet.Clear();
                    ToRemove.Clear();
                }, null);
            }, error => {
                _metadata.Entry.UnLockEntry(suc =>
                {
                }, null);
            }, false);

            // Edit mode ends and the list refreshes as soon as the save is started, without
            // waiting for its callbacks.
            IsEditing = false;
            RefreshLinkList?.Invoke();
        });

        public ICommand AddCommand => new MvxCommand(()=>{
            // The new cell is added on the main thread because the collection is bound to the UI.
            // IsNew makes the save write it whatever its original values.
            InvokeOnMainThread(() => {
                CustomPropertiesList.Add(new CustomProperty()
                {
                    IsNew = true,
                    IsEditing = true,
                    Originalkey = "",
                    Originalvalue = "",
                    Propertykey = "",
                    Propertyvalue = "",
                    DeletePropertyCellAction = (CustomProperty obj) =>
                    {
                        // Removing a new cell queues its empty original key.
                        ToRemove.Add(obj.Originalkey);
                        CustomPropertiesList.Remove(obj);
                    }
                });
            });
        });

        public void start()
        {
            // A null or empty CustomDict leaves the list as it is.
            if(CustomDict == null || CustomDict.Count == 0)
                return;

            InvokeOnMainThread(() =>
            {
                foreach (KeyValuePair<string, string> item in CustomDict)
                {
                    // Each key and value starts equal to its original, so the save compares
                    // against these to find edits and renames.
                    CustomProperty cp = new CustomProperty()
                    {
                        Propertykey = item.Key,
                        Originalkey = item.Key,
                        Propertyvalue = item.Value,
                        Originalvalue = item.Value,
                        IsEditing = false,
                        IsNew = false,
                        DeletePropertyCellAction = (CustomProperty obj) =>
                        {
                            ToRemove.Add(obj.Originalkey);
                            CustomPropertiesList.Remove(obj);
                        }
                        
                    };
                    CustomPropertiesList.Add(cp);
                }
            });
        }

        public string ContextMenuTitle => Strings.UI_DOC_MORE_OPTIONS;

        public bool IsShowingContextMenu { get; set; }

        public ICommand MoreCommand => new MvxCommand(ShowMoreActions);

        public void ShowMoreActions()
        {
            // The flag stops a second menu from opening while one is showing. It is cleared only
            // in the dialog's result callback.
            if (IsShowingContextMenu) return;

            IsShowingContextMenu = true;

            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();

            // Items are added only for the actions allowed now, and picking one runs that action's
            // command.
            if (CanEdit)
            {
                items.Add(new MenuListPickerDialogItem() { ItemText = EditText, ItemCommand = EditCommand });
            }

            if (CanDelete)
            {
                items.Add(new MenuListPickerDialogItem() { ItemText = DeleteText, ItemCommand = DeleteCommand });

            }

            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel()
            {
                Title = ContextMenuTitle,
                Items = items,
                CancelText = CancelText,
            }, result =>
            {
                this.IsShowingContextMenu = false;
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }

    }

    public class CustomProperty : BaseViewModel
    {
        private bool _isEditing;

        public System.Action<CustomProperty> DeletePropertyCellAction { get; set; }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                _isEditing = value;
                RaisePropertyChanged(() => IsEditing);
            }
        }


        public bool IsNew { get; set; } = false;

        public ICommand DeleteCommand => new MvxCommand(() =>
        {
            DeletePropertyCellAction.Invoke(this);
        });

    public string NameHint => Strings.UI_NAME;

    public string ValueHint => Strings.UI_VALUE;

    public string Propertykey { get; set; }
    public string Propertyvalue { get; set; }

    public string Originalkey { get; set; }
    public string Originalvalue { get; set; }


}
}
