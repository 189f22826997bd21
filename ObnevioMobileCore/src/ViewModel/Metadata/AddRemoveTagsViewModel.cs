/*
 * Edits the set of tags on an entry's metadata, or on the active new document's metadata, and
 * saves the changes. Prepare stores the parameter that Initialize then uses to choose the
 * metadata. It subscribes to that metadata's Refreshed event and loads the full tag catalogue from
 * the server. Tags, AvailableTags and FilterTags are rebuilt as new lists on every change, so that
 * bindings see a new reference. Selecting and deleting tags only record pending adds and removes
 * in _addTags and _removeTags. SaveFields locks the entry, sends those pending changes, then
 * unlocks it, refreshes the metadata and navigates back.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    /// <summary>
    /// Bound to a tags screen. Tags holds the applied tags, AllTags the whole catalogue,
    /// AvailableTags the catalogue minus Tags (ordered by name), and FilterTags the part of
    /// AvailableTags that matches NewTag.
    /// </summary>
    public class AddRemoveTagsViewModel : ContentViewModel, IMvxViewModel<AddRemoveTagsViewModelParameter>

    {

        private Model.BusinessLayer.Entry _entry;
        private Model.BusinessLayer.Metadata.Metadata _metadata;
        private AddRemoveTagsViewModelParameter _addRemoveTagsViewModelParameter;
        public List<AddRemoveTagViewModel> Tags { get; set; }
        public List<AddRemoveTagViewModel> AllTags { get; set; }
        public List<AddRemoveTagViewModel> AvailableTags { get; set; }
        public List<AddRemoveTagViewModel> FilterTags { get; set; }

        /// <summary>
        /// Pending changes since the last successful save. A tag is in at most one of these lists:
        /// selecting a pending removal cancels it, and deleting a pending add cancels that add.
        /// </summary>
        private readonly List<AddRemoveTagViewModel> _addTags = new List<AddRemoveTagViewModel>();
        private readonly List<AddRemoveTagViewModel> _removeTags = new List<AddRemoveTagViewModel>();

        public bool IsReadonly
        {
            // Read-only when the user settings say so, or when the entry is checked out by someone
            // other than the current user. Without an entry (a new document), only the setting
            // counts.
            get { return
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly 
                    || (_entry != null && _entry.Entity.IsCheckedOut && !_entry.Entity.IsOwner);
            }
        }

        public AddRemoveTagsViewModel(IMvxNavigationService navigationService=null)
            : base(navigationService)
        {
           
        }

        /// <summary>
        /// Must run before Initialize, because Initialize reads the stored parameter.
        /// </summary>
        public void Prepare(AddRemoveTagsViewModelParameter parameter)
        {
            _addRemoveTagsViewModelParameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
           
            OldInit(_addRemoveTagsViewModelParameter);
        }

        /// <summary>
        /// A positive EntryId selects that entry's cached metadata, or else new metadata fetching
        /// fields, tags and properties. Otherwise the active new document's metadata is used.
        /// SyncList then starts the asynchronous tag load.
        /// </summary>
        public void OldInit(AddRemoveTagsViewModelParameter p)
        {
            Title = Strings.UI_TAGS;

            if (p.EntryId > 0)
            {
                _entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(p.EntryId);

                if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(p.EntryId))
                {
                    _metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[p.EntryId];
                }
                else
                {
                    _metadata = new Model.BusinessLayer.Metadata.Metadata(_entry, 
                        Network.Metadata.MetadataFlags.FETCH_FIELDS | Network.Metadata.MetadataFlags.FETCH_TAGS | Network.Metadata.MetadataFlags.FETCH_PROPERTIES);
                }
            }
            else if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
            {
                _metadata = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
            }

            // Each metadata refresh reloads the catalogue through Refreshed. Dispose removes this
            // handler.
            _metadata.Refreshed += Refreshed;
            SyncList();
        }

        public override void Dispose()
        {
            if (_metadata != null)
            {
                _metadata.Refreshed -= Refreshed;
            }
            base.Dispose();
        }

        /// <summary>
        /// Returns true when list of tags is not emptys
        /// </summary>
        public bool isNotEmpty
        {
            get
            {
                // False both while loading (Tags null) and when no tags are applied.
                return Tags != null && Tags.Count > 0;
            }
        }

        /// <summary>
        /// The NewTag user type in searchbox
        /// </summary>
        private string _newtag;
        public string NewTag
        {
            get
            {
                return _newtag;
            }
            set
            {
                // The setter refilters suggestions, so typing "inv" narrows FilterTags straight
                // away.
                _newtag = value;

                RaisePropertyChanged(() => NewTag);
                RefreshFilterList();
            }

        }

        /// <summary>
        /// Returns true if Tag List is empty
        /// </summary>
        public bool isEmpty
        {
            get
            {
                // Unlike isNotEmpty, this is false while Tags is still null, so the empty message
                // is not shown while loading.
                return Tags != null && Tags.Count == 0;
            }
        }

        /// <summary>
        /// Returns true if we are loading tag list
        /// </summary>
        public bool IsLoading
        {
            get
            {
                // Tags stays null until the first successful catalogue response in SyncList.
                return Tags == null;
            }
        }

        /// <summary>
        /// Refreshes the list when there is a change in metadata
        /// </summary>
        private void Refreshed(object sender, EventArgs e)
        {
            SyncList();
        }

        public string Title { get; set; }

       
        public string ButtonString
        {
            // Shows the create label when tags can be edited, and otherwise the no-match text.
            get { return CanEditTag ? Strings.UI_CREATE : NoMatchTag; }
        }

        public string HintString
        {
            get { return Strings.UI_ADDTAGS; }
        }
        public string NoTagString
        {
            get { return Strings.UI_NOTAGS_STRING; }
        }

        public bool EmptyTagAndSuggestions
        {
            // True when nothing was typed and nothing is available to suggest.
            get { return EmptySuggestions && string.IsNullOrWhiteSpace(NewTag); }
        }

        public bool EmptySuggestions
        {
            get {  return FilterTags == null || FilterTags.Count == 0; }
        }

        public bool NotEmptyTagAndSuggestions
        {
            // True when text was typed but no available tag starts with it, which is the case
            // where saving creates a new tag.
            get { return EmptySuggestions && !string.IsNullOrEmpty(NewTag); }
        }

        public bool CanEditTag
        {
            get
            {
                // Editing needs the user permission, version number 0 and a writable entry.
                // SaveEnabled adds nothing beyond this, since CanEditTag already checks
                // VersionNum.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().CanEditTag && _metadata.VersionNum == 0 && !IsReadonly; 
            }
        }

        public bool SaveEnabled
        {
            get { return _metadata.VersionNum == 0 && CanEditTag; }
        }

        public string NoMatchTag
        {
            get { return Strings.UI_NOMATCHTAGS; }
        }

        #region commands

        /// <summary>
        /// Responds to click on tag in the filtered list
        /// </summary>
        public ICommand ItemClickedCommand
        {
            get { return new MvxCommand<AddRemoveTagViewModel>(ItemClicked); }
        }

        /// <summary>
        /// Clearing NewTag runs the setter, which resets FilterTags to every available tag.
        /// </summary>
        public void BackKeyPress()
        {
            NewTag="";
            RaisePropertyChanged("RemoveText");
        }

        /// <summary>
        /// Save the tag changes
        /// </summary>
        public ICommand SaveCommand
        {
            get { return new MvxCommand(SaveFields); }
        }

        /// <summary>
        /// Creates a new tag
        /// </summary>
        public ICommand NewTagCommand
        {
            get { return new MvxCommand(async () => await CreateNewTagAsync()); }
        }

        /// <summary>
        /// Creates a new tag
        /// </summary>
        public async Task CreateNewTagAsync()
        {
            // Whitespace-only text passes this check, unlike in SaveFields.
            if (CanEditTag && !string.IsNullOrEmpty(NewTag))
            {
                Network.Metadata.CreateTagWS wsObj = new Network.Metadata.CreateTagWS()
                {
                    RequestData = new Network.Metadata.CreateTagRequest()
                    {
                        webTag = new Network.Metadata.WebTag()
                        {
                            Name = NewTag,
                            CanChange = true,
                            IsSecure = false
                        }
                    }
                };
                // The tag view model is built from ResponseData only on the branch where SendAsync
                // returns false.
                if (!await wsObj.SendAsync())
                {
                    AddRemoveTagViewModel tvm = new AddRemoveTagViewModel(
                        new TagInfo()
                        {
                            ID = wsObj.ResponseData.ID,
                            Name = wsObj.ResponseData.Name,
                            IsSecurityTag = wsObj.ResponseData.IsSecurity,
                            Description = wsObj.ResponseData.Description
                        })
                    {
                        // Add delete command
                        DeleteAction = Delete
                    };

                    // Goes through ItemClicked, so the new tag becomes a pending add and joins
                    // Tags before it is added to AllTags. As a result it never appears in
                    // AvailableTags.
                    ItemClickedCommand.Execute(tvm);
                    AllTags.Add(tvm);
                    AllTags.Sort();
                    RefreshFilterList();

                    RaisePropertyChanged(() => isNotEmpty);
                    RaisePropertyChanged(() => isEmpty);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => Tags);
                    RaisePropertyChanged(() => AllTags);
                    RaisePropertyChanged(() => AvailableTags);
                }
            }
        }
        #endregion

        /// <summary>
        /// Sync the list with tags
        /// </summary>
        private void SyncList()
        {
            Network.Metadata.GetAllTagsListWS ws = new Network.Metadata.GetAllTagsListWS();
            ws.AddResponseCallback((response) =>
            {
                if (!response.HasError)
                {
                    List<AddRemoveTagViewModel> previous = AllTags;
                    // Items whose ID already existed in the previous AllTags are reused. This
                    // keeps Tags, _addTags and _removeTags pointing at the same objects, so
                    // Contains checks still match. Only newly made items get DeleteAction from the
                    // initializer.
                    AllTags = new List<AddRemoveTagViewModel>((from x in response.ResponseData
                                                               select previous?.FirstOrDefault(t => t.ID == x.ID) ?? new AddRemoveTagViewModel(new TagInfo()
                                                               {
                                                                   ID = x.ID,
                                                                   Name = x.Name,
                                                                   Description = x.Description,
                                                                   IsSecurityTag = x.IsSecurity
                                                               })
                    {
                        DeleteAction = Delete
                    }));

                    AllTags.Sort();

                    // Set up the tags
                    if (Tags == null || Tags.Count <= 0)
                    {
                        if (_metadata.Tags != null)
                        {
                            // The metadata's tag IDs pick catalogue items. IDs missing from the
                            // catalogue are dropped, so metadata tags 3 and 9 with a catalogue of
                            // 3 and 5 give Tags = [3].
                            List<int> currentTags = new List<int>((from x in _metadata.Tags
                                                                   select x.ID));
                            Tags = new List<AddRemoveTagViewModel>((from x in (from x in AllTags select x)
                                                                    where currentTags.Contains(x.ID)
                                                                    select x));
                            currentTags.Clear();
                        }
                        else
                        {
                            Tags = new List<AddRemoveTagViewModel>();
                        }
                    }

                    Tags.Sort();

                    if (AvailableTags != null)
                    {
                        AvailableTags.Clear();
                    }

                    // Compute the items that are not already used
                    AvailableTags = new List<AddRemoveTagViewModel>((from x in AllTags where !Tags.Contains(x) select x).OrderBy((x) => x.Name));

                    RefreshFilterList();

                    RaisePropertyChanged(() => isNotEmpty);
                    RaisePropertyChanged(() => isEmpty);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => Tags);
                    RaisePropertyChanged(() => AllTags);
                    RaisePropertyChanged(() => AvailableTags);

                    // CanEditTag and SaveEnabled depend on _metadata.VersionNum, so the view
                    // re-reads them after each load.
                    RaisePropertyChanged(() => CanEditTag);
                    RaisePropertyChanged(() => SaveEnabled);
                }
            });

            ws.Send();
        }

        /// <summary>
        /// Remove the selected tag from the tags list
        /// </summary>
        /// <param name="tag"></param>
        private void Delete(AddRemoveTagViewModel tag)
        {
            lock (_addTags)
            {
                lock (_removeTags)
                {

                    // Deleting a tag that was added and not yet saved just cancels the add, so the
                    // save sends nothing for it. Otherwise a removal is recorded once, even after
                    // repeated deletes.
                    if (_addTags.Contains(tag))
                    {
                        //Token wants to add the tag, then user delete it
                        _addTags.Remove(tag);
                    }
                    else if (!_removeTags.Contains(tag))
                    {
                        _removeTags.Add(tag);
                    }

                    Tags.Remove(tag);

                    // Tags is copied to a new list so that bindings that compare references see
                    // the change.
                    Tags = new List<AddRemoveTagViewModel>(Tags);

                    Tags.Sort();

                    if (AvailableTags != null)
                    {
                        AvailableTags.Clear();
                    }
                    AvailableTags = new List<AddRemoveTagViewModel>((from x in AllTags where !Tags.Contains(x) select x).OrderBy((x) => x.Name));

                    RefreshFilterList();

                    RaisePropertyChanged(() => isNotEmpty);
                    RaisePropertyChanged(() => isEmpty);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => Tags);
                    RaisePropertyChanged(() => AvailableTags);
                }
            }
        }

        /// <summary>
        /// Either toggles the selected tag or add new tag
        /// </summary>
        /// <param name="tag"></param>
        private void ItemClicked(AddRemoveTagViewModel tag)
        {
            lock (_addTags)
            {
                lock (_removeTags)
                {

                    if (_removeTags.Contains(tag))
                    {
                        _removeTags.Remove(tag);
                    }
                    else if (!_addTags.Contains(tag))
                    {
                        _addTags.Add(tag);
                    }
                    Tags.Add(tag);

                    Tags = new List<AddRemoveTagViewModel>(Tags);

                    Tags.Sort();

                    if (AvailableTags != null)
                    {
                        AvailableTags.Clear();
                    }
                    AvailableTags = new List<AddRemoveTagViewModel>((from x in AllTags where !Tags.Contains(x) select x).OrderBy((x) => x.Name));

                    // The NewTag setter already calls RefreshFilterList, so the following call
                    // repeats it with the same empty text.
                    NewTag="";
                    RefreshFilterList();

                    RaisePropertyChanged(() => isNotEmpty);
                    RaisePropertyChanged(() => isEmpty);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => Tags);
                    RaisePropertyChanged(() => AvailableTags);

                    RaisePropertyChanged("RemoveText");
                }
            }
        }

        /// <summary>
        /// Any typed text is resolved first. It creates a new tag when there are no suggestions or
        /// when the first suggestion differs from the text, ignoring case. Typing "invoice" with
        /// "Invoice" as the top suggestion selects the existing tag instead.
        /// </summary>
        public async void SaveFields()
        {
            if (!string.IsNullOrWhiteSpace(NewTag))
            {
                if (EmptySuggestions || !string.Equals(FilterTags[0].Name, NewTag, StringComparison.OrdinalIgnoreCase))
                {
                    await CreateNewTagAsync();
                }
                else
                {
                    ItemClickedCommand.Execute(FilterTags[0]);
                }
            }

            // The document is locked before sending changes and unlocked after either success or
            // failure. The pending lists are cleared only after the save succeeds, so they are
            // kept if the save fails.
            _metadata.Entry.LockEntry((success) =>
            {
                if (success)
                {
                    // TagsChange is replaced for each attempt. Adds are flagged appliedToAll, and
                    // removes carry only the tag ID and the remove flag.
                    _metadata.TagsChange = new List<Network.Metadata.UpdateMetadataRequest.MetadataChanges.TagChange>();

                    foreach (AddRemoveTagViewModel tag in _addTags)
                    {
                        _metadata.TagsChange.Add(new Network.Metadata.UpdateMetadataRequest.MetadataChanges.TagChange() { appliedToAll = true, tagId = tag.ID, remove = false });
                    }
                    foreach (AddRemoveTagViewModel tag in _removeTags)
                    {
                        _metadata.TagsChange.Add(new Network.Metadata.UpdateMetadataRequest.MetadataChanges.TagChange() { tagId = tag.ID, remove = true });
                    }

                    _metadata.SaveEntryMetadataAsync(() =>
                    {
                        _addTags.Clear();
                        _removeTags.Clear();
                        // Unlocking after a successful save refreshes the metadata through
                        // OnEntryUnlocked.
                        _metadata.Entry.UnLockEntry(OnEntryUnlocked);
                    }, (error) =>
                    {
                        _metadata.Entry.UnLockEntry((suc) => { });
                    }, false);
                }
                else
                {
                    _metadata.Entry.UnLockEntry((suc) => { });
                    // Reached when the lock is refused. It still calls unlock and then reports
                    // that the entry is locked.
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ENTRY_LOCKED);
                }
            }, false);
        }

        /// <summary>
        /// Does nothing until the first catalogue load has produced AvailableTags. Empty or
        /// whitespace text shows every available tag. Otherwise it keeps names that start with the
        /// text, ignoring case, so "in" matches "Invoice" and "INTERNAL" but not "Main".
        /// </summary>
        private void RefreshFilterList()
        {
            if (AvailableTags == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(NewTag))
            {
                FilterTags = new List<AddRemoveTagViewModel>(AvailableTags);
                RaisePropertyChanged(() => FilterTags);
                RaisePropertyChanged(() => EmptySuggestions);
                RaisePropertyChanged(() => NotEmptyTagAndSuggestions);
                RaisePropertyChanged(() => EmptyTagAndSuggestions);
                return;
            }
            FilterTags = new List<AddRemoveTagViewModel>((from e in (from e in AvailableTags select e) where e.Name.StartsWith(NewTag, StringComparison.OrdinalIgnoreCase) select e).OrderBy((x) => x.Name));
            RaisePropertyChanged(() => FilterTags);
            RaisePropertyChanged(() => EmptySuggestions);
            RaisePropertyChanged(() => NotEmptyTagAndSuggestions);
            RaisePropertyChanged(() => EmptyTagAndSuggestions);
        }

        /// <summary>
        /// Runs after the post-save unlock, whatever the unlock result. It reloads fields, tags,
        /// links, properties and signature so that the metadata reflects the saved tags, then shows
        /// a toast and navigates back on the main thread.
        /// </summary>
        private void OnEntryUnlocked(bool suc)
        {
            _metadata.UpdateEntryMetadata(Network.Metadata.MetadataFlags.FETCH_FIELDS
                                                 | Network.Metadata.MetadataFlags.FETCH_TAGS
                                                 | Network.Metadata.MetadataFlags.FETCH_LINKS
                                                 | Network.Metadata.MetadataFlags.FETCH_PROPERTIES
                                                 | Network.Metadata.MetadataFlags.FETCH_DIGITALSIGNATURE); //To refresh tags
            ShowToast(Strings.MSG_SAVE_METADATA, ToastType.Save);
            InvokeOnMainThread(Back);
        }
    }

    /// <summary>
    /// One selectable tag row, copied from a TagInfo without its description. DeleteAction is given
    /// by the owning list view model, and it receives this row.
    /// </summary>
    public class AddRemoveTagViewModel : BaseViewModel, IComparable<AddRemoveTagViewModel>
    {
        public Action<AddRemoveTagViewModel> DeleteAction;

        public int ID { get; private set; }
        public string Name { get; private set; }
        public bool IsSecurity { get; private set; }

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        private bool _isHighlighted;

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                _isHighlighted = value;
                RaisePropertyChanged(() => IsHighlighted);
            }
        }

        public AddRemoveTagViewModel(TagInfo tag)
        {
            Name = tag.Name;
            ID = tag.ID;
            IsSecurity = tag.IsSecurityTag;
        }

        public int CompareTo(AddRemoveTagViewModel other)
        {
            // Both parts compare other against this, and the name part is doubled. With equal IDs,
            // "A" sorts before "B". With equal names, ID 2 sorts before ID 1.
            return other.ID.CompareTo(this.ID)-other.Name.CompareTo(this.Name)*2;
        }
        /// <summary>
        /// Deletes the tag from the list
        /// </summary>
        public ICommand DeleteCommand
        {
            // Throws if DeleteAction was never assigned.
            get { return new MvxCommand(()=>DeleteAction.Invoke(this)); }
        }
    }


    /// <summary>
    /// Simple search suggestion item, has only text.
    /// </summary>
    public class SearchSuggestionItem : MvxViewModel
    {
        public string Text { get; set; }

        private bool _isHighlighted;

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                _isHighlighted = value;
                RaisePropertyChanged(() => IsHighlighted);
            }
        }
    }
}
