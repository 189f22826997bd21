/*
 * Lists one document's annotations grouped by page, by mirroring a DocumentAnnotation's observable
 * collection into two dictionaries: page number to header text, and header text to that page's
 * annotations. The constructor subscribes to close messages, Prepare stores the navigation
 * parameter, and Initialize then runs OldInit and OldStart in that order. Those two resolve or
 * create the annotation set, hook its change and refresh events, and build the grouping. Later
 * collection changes patch the grouping, or rebuild it on Reset, and retry the pending jump to the
 * initial annotation. Platform views plug in through the public Action properties, and Dispose
 * unhooks events and message subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using System.Collections.Specialized;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    /// <summary>
    /// MvvmCross navigation hands the Parameter to Prepare before Initialize runs, which is why
    /// Initialize can read _parameter.
    /// </summary>
    public class AnnotationViewModel : BaseViewModel, IMvxViewModel<AnnotationViewModel.Parameter>
    {
        /// <summary>
        /// Navigation input; a non-zero VersionNum makes IsReadOnly true, and the value can be
        /// replaced later by a VersionNumberMessage for the same document.
        /// </summary>
        public class Parameter
        {
            public int DocumentId { get; set; }

            public int InitPageNum { get; set; }

            public int InitAnnotationId { get; set; }

            public int VersionNum { get; set; }
        }

        public AnnotationViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // The token is kept so Dispose can unsubscribe; HandleCloseAnnotationMessage ignores
            // messages for other documents.
            _token = Messenger.Subscribe(new Action<CloseAnnotationMessage>(HandleCloseAnnotationMessage));
        }
        
        /// <summary>
        /// OldInit must run before OldStart, because OldStart and IsReadOnly read
        /// _pendingParameter, which only OldInit sets.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
            OldStart();
        }

        /// <summary>
        /// Holds the same object as _parameter for the view's lifetime; HandleVersionNumberMessage
        /// mutates its VersionNum in place.
        /// </summary>
        private Parameter _pendingParameter;
        private MvxSubscriptionToken _token;
        private MvxSubscriptionToken _versionNumberToken;

        private Parameter _parameter;
        public void Prepare(Parameter parameter)
        {
            _parameter = parameter;
        }

        public void OldInit(Parameter parameter)
        {
            _pendingParameter = parameter;
            var versionNumMessenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _versionNumberToken = versionNumMessenger.Subscribe(new Action<VersionNumberMessage>(HandleVersionNumberMessage));
        }

        public void OldStart()
        {
            // After a reload from a saved bundle, the restored initial position is kept instead of
            // being overwritten from the parameter.
            if (!ReloadedFromBundle)
            {
                InitPageNum = _pendingParameter.InitPageNum;
                InitAnnotationId = _pendingParameter.InitAnnotationId;
            }
            // A cached document's annotation object is reused, so this view shares its list and
            // burn-on flag with the open document; otherwise a new one is created for the document
            // id and version.
            Annotation = Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache.ContainsKey(_pendingParameter.DocumentId) ? Mvx.IoCProvider.Resolve<IDocumentManager>()
                .DocumentCache[_pendingParameter.DocumentId].Annotation : new DocumentAnnotation(_pendingParameter.DocumentId, _pendingParameter.VersionNum);
            Annotation.Annotations.CollectionChanged += OnAnnotationsCollectionChanged;
            Annotation.Refreshed += AnnotationOnRefreshed;
            // Handlers are attached before the refresh is started, so the results reported through
            // CollectionChanged and Refreshed reach this view model.
            if (Annotation.NeedsDownload)
            {
                Annotation.RefreshAllAnnotations(null);
            }

            // The grouping is built from whatever is loaded now; if the initial annotation is not
            // there yet, CheckOnInitPosition finds nothing and is retried on each collection
            // change.
            SyncAnnotations();
            CheckOnInitPosition();
        }

        private void HandleCloseAnnotationMessage(CloseAnnotationMessage message)
        {
            if (message.DocumentId == DocumentId)
                OnCloseView(false, false);
        }

        /// <summary>
        /// Set in OldStart and cleared in Dispose; ShouldBurnOnAnnotation and SyncAnnotations
        /// dereference it without a null check.
        /// </summary>
        protected DocumentAnnotation Annotation { get; private set; }

        /// <summary>
        /// Page initial position
        /// </summary>
        public int InitPageNum { get; set; }

        /// <summary>
        /// Annotation initial position
        /// </summary>
        public int InitAnnotationId { get; set; }

        #region Action

        /// <summary>
        /// Invoked when user clicked at the page of the annotationlist
        /// </summary>
        public Action<int> JumpToPageAction { get; set; }

        /// <summary>
        /// Invoked when user finished creating a new annotation
        /// </summary>
        public Action<AnnotationInfo> SelectAnnotationAction { get; set; }

        public Action<AnnotationInfo> DeleteAnnotationAction { get; set; }

        public Action CreateAnnotationAction { get; set; }
        
        /// <summary>
        /// Invoked when user click at one of the annotaions
        /// </summary>
        public Action<int, int> JumpToAnnotationAction { get; set; }

        #endregion

        /// <summary>
        /// The setter writes straight through to Annotation.BurnOnAnnotation without notifying, so
        /// the change is raised here explicitly.
        /// </summary>
        public ICommand ToggleBurnOnAnnotationCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldBurnOnAnnotation = !ShouldBurnOnAnnotation;
                    RaisePropertyChanged(() => ShouldBurnOnAnnotation);
                });
            }
        }

        /// <summary>
        /// ShouldBurnOnAnnotation is forced on before the platform's create action runs; on phones
        /// the list view is then closed through Back.
        /// </summary>
        public ICommand CreateAnnotationCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (ShouldBurnOnAnnotation == false)
                    {
                        ShouldBurnOnAnnotation = true;
                    }
                    CreateAnnotationAction?.Invoke();

                    if (BaseApp.Device == DeviceType.Phone)
                    {
                        var backCommand = new MvxCommand(Back);
                        backCommand.Execute();
                    }
                }
                );
            }
        }

        /// <summary>
        /// Passing null clears the selection, which also jumps to page index 0 through
        /// SelectAnnotation.
        /// </summary>
        protected override void ActionBeforeBack()
        {
            SelectAnnotation(null);
        }

        public ICommand ReturnCommand => new MvxCommand(Back);

        public ICommand DeleteAnnotationCommand
        {
            get
            {
                return new MvxCommand<AnnotationInfo>(delegate (AnnotationInfo info)
                {
                    DeleteAnnotationAction?.Invoke(info);
                }
                );
            }
        }

        public string DeleteText => Strings.UI_DELETE;

        /// <summary>
        /// True if the add-on lacks edit support, the user settings are read-only, the entry
        /// forbids annotating, or a non-zero version is shown; the services are resolved again on
        /// every read.
        /// </summary>
        public bool IsReadOnly => !Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations ||
                                          Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly ||
                                          !Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(DocumentId, null).CanAnnotate
                                          || _pendingParameter.VersionNum != 0;

        /// <summary>
        /// Yields at most one item, a destructive delete, and only when the view is editable and
        /// info.UserCanChange; an empty list makes EntryLongClickCommand show no dialog.
        /// </summary>
        public List<MenuListPickerDialogItem> AvailableActionsFor(AnnotationInfo info)
        {
            var ret = new List<MenuListPickerDialogItem>();
            if (!IsReadOnly && info.UserCanChange)
            {
                ret.Add(new MenuListPickerDialogItem()
                {
                    IsDestructive = true,
                    ItemCommand = new MvxCommand(() =>
                   {
                       DeleteAnnotationAction?.Invoke(info);

                   }),
                    ItemId = 0,
                    ItemText = DeleteText
                });
            }
            return ret;
        }


        /// <summary>
        /// Selecting first moves the document to the annotation's page; Page is passed on unchanged
        /// here, whereas SelectAnnotation subtracts 1 to get a zero-based index.
        /// </summary>
        public void ShowAnnotationMetadata(AnnotationInfo info)
        {
            SelectAnnotation(info);
            this.NavigatePublic<AnnotationMetadataViewModel, AnnotationMetadataViewModel.Parameter>(
                new AnnotationMetadataViewModel.Parameter()
                {
                    DocumentId = DocumentId,
                    AnnotationId = info.ID,
                    PageNum = info.Page
                }, null);

        }

        /// <summary>
        /// Only Note annotations have a history; any other type leaves selection and navigation
        /// untouched.
        /// </summary>
        public void ShowStickyNoteHistory(AnnotationInfo info)
        {
            if (info.Type == AnnotationType.Note)
            {
                SelectAnnotation(info);
                this.NavigatePublic<StickyNoteHistoryViewModel, StickyNoteHistoryViewModel.Parameter>(
                    new StickyNoteHistoryViewModel.Parameter()
                    {
                        DocumentId = DocumentId,
                        AnnotationId = info.ID,
                        PageNum = info.Page
                    }, null);
            }
        }

        /// <summary>
        /// The picker opens only when there is at least one action; on cancel nothing runs,
        /// otherwise the chosen item's command executes with a null parameter.
        /// </summary>
        public ICommand EntryLongClickCommand
        {
            get
            {
                return new MvxCommand<AnnotationInfo>(delegate (AnnotationInfo info)
                {
                    var actions = AvailableActionsFor(info);
                    if (actions.Count > 0)
                    {
                        DialogViewPresenter.ShowDialog(new MenuListPickerDialogViewModel()
                        {
                            Title = Strings.UI_CHOOSE_AN_ACTION,
                            Items = actions
                        },
                            delegate (ListPickerDialogResult<MenuListPickerDialogItem> result)
                            {
                                if (!result.IsCanceled)
                                {
                                    result.SelectedItem.ItemCommand.Execute(null);
                                }
                            });
                    }
                }
                );
            }
        }

        public string Title => Strings.UI_ANNOTATIONS;

        public string CreateNewAnnotations => Strings.UI_CREATENEWANNOTATIONS;

        #region life cycle

        public override void Back()
        {
            OnCloseView(false, false);
        }

        /// <summary>
        /// Handlers are removed before Annotation is cleared, because the object can come from the
        /// document cache and outlive this view model.
        /// </summary>
        public override void Dispose()
        {
            if (Annotation != null)
            {
                Annotation.Refreshed -= AnnotationOnRefreshed;
                Annotation.Annotations.CollectionChanged -= OnAnnotationsCollectionChanged;
                Annotation = null;
            }

            if (_token != null)
            {
                Messenger.Unsubscribe<CloseAnnotationMessage>(_token);
                _token = null;
            }

            if (_versionNumberToken != null)
            {
                Messenger.Unsubscribe<VersionNumberMessage>(_versionNumberToken);
                _versionNumberToken = null;
            }

            base.Dispose();
        }

        #endregion

        #region notification and data updates

        /// <summary>
        /// Only list refreshes matter here; the burn-on flag may change with them, so the toggle
        /// and its label are re-raised.
        /// </summary>
        private void AnnotationOnRefreshed(object sender, EventArgs eventArgs)
        {
            if (eventArgs is DocumentAnnotationRefreshedEventArgs annoEventArgs && annoEventArgs.RefreshedObject == DocumentAnnotationRefreshedEventArgs.RefreshedObjectType.AnnotationList)
            {
                RaisePropertyChanged(() => ShouldBurnOnAnnotation);
                RaisePropertyChanged(() => AnnotationSwitchString);
            }
        }

        /// <summary>
        /// InitPageNum is zero-based while headers are keyed by Page, hence the +1. Example:
        /// InitPageNum 2 and InitAnnotationId 15, with annotation 15 second under page 3, give
        /// JumpToAnnotation(2, 1). The values are then reset to -1 and 0 so later changes do not
        /// jump again.
        /// </summary>
        private void CheckOnInitPosition()
        {
            if (InitPageNum > -1 && InitAnnotationId > 0 && AnnotationHeaders.ContainsKey(InitPageNum + 1) && Annotations.ContainsKey(AnnotationHeaders[InitPageNum + 1]))
            {
                var annos = Annotations[AnnotationHeaders[InitPageNum + 1]];
                if (annos != null)
                {
                    var selectedAnnotationInfo = annos.FirstOrDefault(a => a.ID == InitAnnotationId);
                    if (selectedAnnotationInfo != null)
                    {
                        JumpToAnnotation(InitPageNum, annos.IndexOf(selectedAnnotationInfo));
                        SelectAnnotation(selectedAnnotationInfo);

                        InitPageNum = -1;
                        InitAnnotationId = 0;
                    }
                }
            }
        }

        /// <summary>
        /// For Replace, old items are removed before new ones are added, so the page groups end up
        /// holding the replacement rather than both items.
        /// </summary>
        private void OnAnnotationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems != null)
                    {
                        foreach (var removedItem in e.OldItems)
                        {
                            RemoveAnnotationInfo(removedItem as AnnotationInfo);
                        }
                    }
                    if (e.NewItems != null)
                    {
                        foreach (var addedItem in e.NewItems)
                        {
                            AddAnnotationInfo(addedItem as AnnotationInfo);
                        }
                    }
                    RaisePropertyChanged(() => Annotations);
                    RaisePropertyChanged(() => Initialized);
                    RaisePropertyChanged(() => HasAnnotation);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => ShouldShowEmptyString);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    SyncAnnotations();
                    break;
            }

            // Runs after every change, so an initial position requested before the download
            // completes is reached once its annotation arrives.
            this.CheckOnInitPosition();
        }

        /// <summary>
        /// Locks the Annotations dictionary, as AddAnnotationInfo and SyncAnnotations do, so
        /// grouping updates do not interleave. An item missing from any level is ignored. An
        /// emptied page group is dropped from both dictionaries, and the callbacks are cleared so
        /// the removed item stops pointing at this view model.
        /// </summary>
        private void RemoveAnnotationInfo(AnnotationInfo info)
        {
            lock (Annotations)
            {
                if (!AnnotationHeaders.ContainsKey(info.Page))
                {
                    return;
                }
                var title = AnnotationHeaders[info.Page];
                if (!Annotations.ContainsKey(title))
                {
                    return;
                }
                
                if (!Annotations[title].Contains(info))
                {
                    return;
                }
                
                Annotations[title].Remove(info);
                info.ShowMetadataAction = null;
                info.ShowStickyNoteHistoryAction = null;

                if (Annotations[title].Count == 0)
                {
                    Annotations.Remove(title);
                    AnnotationHeaders.Remove(info.Page);
                }
            }
        }

        /// <summary>
        /// Creates the page's header and list on first use, then appends the item and wires its
        /// metadata and sticky-note callbacks back to this view model.
        /// </summary>
        private void AddAnnotationInfo(AnnotationInfo info)
        {
            lock (Annotations)
            {
                if (!AnnotationHeaders.ContainsKey(info.Page))
                {
                    AnnotationHeaders.Add(info.Page, GetTitleStringForPage(info.Page));
                }

                var header = AnnotationHeaders[info.Page];

                if (!Annotations.ContainsKey(header))
                {
                    Annotations.Add(header, new List<AnnotationInfo>());
                }

                Annotations[header].Add(info);
                info.ShowMetadataAction = new Action<AnnotationInfo>(ShowAnnotationMetadata);
                info.ShowStickyNoteHistoryAction = new Action<AnnotationInfo>(ShowStickyNoteHistory);
            }
        }

        /// <summary>
        /// Rebuilds both dictionaries from scratch; if Annotation.Annotations is null, they stay
        /// empty and no change notification is raised.
        /// </summary>
        private void SyncAnnotations()
        {
            lock (Annotations)
            {
                Annotations.Clear();
                AnnotationHeaders.Clear();
                if (Annotation.Annotations != null)
                {
                    foreach (var element in Annotation.Annotations)
                    {
                        if (!AnnotationHeaders.ContainsKey(element.Page))
                        {
                            AnnotationHeaders.Add(element.Page, GetTitleStringForPage(element.Page));
                        }

                        var title = AnnotationHeaders[element.Page];

                        if (!Annotations.ContainsKey(title))
                        {
                            Annotations.Add(title, new List<AnnotationInfo>());
                        }

                        Annotations[title].Add(element);
                        element.ShowMetadataAction = new Action<AnnotationInfo>(ShowAnnotationMetadata);
                        element.ShowStickyNoteHistoryAction = new Action<AnnotationInfo>(ShowStickyNoteHistory);
                    }
                    RaisePropertyChanged(() => Annotations);
                    RaisePropertyChanged(() => Initialized);
                    RaisePropertyChanged(() => HasAnnotation);
                    RaisePropertyChanged(() => IsLoading);
                    RaisePropertyChanged(() => ShouldShowEmptyString);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The last id read from Annotation is cached, so the value survives Dispose clearing
        /// Annotation; 0 is returned if no annotation was ever set.
        /// </summary>
        public int DocumentId
        {
            get
            {
                if (Annotation != null)
                {
                    _documentId = Annotation.DocumentId;
                    return _documentId;
                }
                if (_documentId != -1)
                    return _documentId;
                return 0;
            }
        }

        private int _documentId = -1;

        public bool ShouldShowCreateAnnotationsButton => !IsReadOnly;

        /// <summary>
        /// Reads and writes the shared Annotation object, so a change here is seen by every holder
        /// of the cached document.
        /// </summary>
        public bool ShouldBurnOnAnnotation
        {
            get => Annotation.BurnOnAnnotation;
            set => Annotation.BurnOnAnnotation = value;
        }

        public string AnnotationSwitchString
        {
            get
            {
                return ShouldBurnOnAnnotation ? Strings.UI_HIDE : Strings.UI_SHOW;
            }
        }

        public string ShowString => Strings.UI_SHOW;

        public string AddTitle => Strings.UI_ADD;

        public string AddNewAnnotaion => Strings.UI_ADD_NEW_ANNOTATION;

        /// <summary>
        /// Keyed by the header text from AnnotationHeaders, not by page number; both maps are only
        /// changed under a lock on this dictionary.
        /// </summary>
        public Dictionary<string, List<AnnotationInfo>> Annotations { get; } = new Dictionary<string, List<AnnotationInfo>>();
        
        public Dictionary<int, string> AnnotationHeaders { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Annotations is a read-only, always assigned dictionary, so this is always true and
        /// IsLoading always false.
        /// </summary>
        public bool Initialized => Annotations != null;

        public bool IsLoading => !Initialized;

        public bool HasAnnotation => Initialized && Annotations.Count > 0;

        public bool ShouldShowEmptyString => Initialized && Annotations.Count == 0;

        public string EmptyAnnotationString => Strings.UI_NO_ANNOTATION;

        #endregion

        #region methods for android

        public void JumpToPage(int index)
        {
            JumpToPageAction?.Invoke(index);
        }

        /// <summary>
        /// If the platform has not assigned the action yet, the jump is queued in the base class's
        /// InitActions and invoked later through whatever action is set by then.
        /// </summary>
        public void JumpToAnnotation(int pageIndex, int rowIndex)
        {
            if (JumpToAnnotationAction != null)
            {
                JumpToAnnotationAction(pageIndex, rowIndex);
            }
            else
            {
                InitActions.Add(delegate
                {
                    JumpToAnnotationAction?.Invoke(pageIndex, rowIndex);
                }
                );
            }
        }

        public string GetTitleStringForPage(int pageNum)
        {
            return string.Format(Strings.UI_ANNOTATION_PAGE_FORMAT, pageNum);
        }

        public ICommand EntrySelectedCommand
        {
            get
            {
                return new MvxCommand<AnnotationInfo>(SelectAnnotation);
            }
        }

        /// <summary>
        /// A null annotation jumps to page index 0; otherwise Page is converted to a zero-based
        /// index by subtracting 1, and the selection is then passed to the platform.
        /// </summary>
        private void SelectAnnotation(AnnotationInfo anno)
        {
            if (anno != null)
            {
                JumpToPage(anno.Page - 1);
            }
            else
            {
                JumpToPage(0);
            }

            SelectAnnotationAction?.Invoke(anno);
        }

        #endregion

        /// <summary>
        /// Subscribed in OldInit; the new version replaces the value in the shared parameter, so
        /// IsReadOnly reflects it on its next read, while messages for other documents are ignored.
        /// </summary>
        public void HandleVersionNumberMessage(VersionNumberMessage message)
        {
            if (_pendingParameter.DocumentId == message.DocumentId)
                _pendingParameter.VersionNum = message.VersionNum;
        }
    }
}
