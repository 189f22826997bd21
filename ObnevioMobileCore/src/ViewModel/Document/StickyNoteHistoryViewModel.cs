/*
 * Shows the server-side change history of one sticky-note annotation, along with its keep-history
 * option. Navigation passes a Parameter through Prepare. Initialize then runs OldInit and
 * OldStart, which take the document from the document manager's cache, load the entry, find the
 * annotation by page and ID, subscribe to its PropertyChanged and load the history through a web
 * service call. Changes to KeepHistory are written to the annotation and pushed through
 * PushAnnotationChangeFunc. ChangeAnnotationCommand switches to another annotation, moving the
 * subscription, or navigates back if the new one is not a note.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Annotation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public class StickyNoteHistoryViewModel : BaseViewModel, IMvxViewModel<StickyNoteHistoryViewModel.Parameter>
    {
        Model.BusinessLayer.Document.Document _document;

        Entry _entry;

        AnnotationInfo _annotationInfo;

        /// <summary>
        /// Stored by Prepare and read by OldStart; its DocumentId is used both as the document
        /// cache key and as the entry ID.
        /// </summary>
        Parameter _pendingParameter;

        public int DocumentId
        {
            // Reads from the entry loaded in OldStart, so it cannot be used before OldStart has
            // run.
            get => _entry.Entity.EntryID;
        }

        public StickyNoteHistoryViewModel(IMvxNavigationService navigationService = null) : base(navigationService) { }

        public override async Task Initialize()
        {
            await base.Initialize();

            // OldInit stores the same parameter that Prepare already set.
            OldInit(_pendingParameter);

            OldStart();
        }

        public void Prepare(Parameter parameter)
        {
            _pendingParameter = parameter;
        }

        public void OldInit(Parameter parameter)
        {
            _pendingParameter = parameter;
        }

        public void OldStart()
        {
            // A document missing from the cache leaves _document null; then no annotation is
            // looked up and no history is loaded.
            _document = Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IDocumentManager>().DocumentCache.ContainsKey(_pendingParameter.DocumentId) ?
                Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IDocumentManager>().DocumentCache[_pendingParameter.DocumentId] :
                null;

            _entry = Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IEntryManager>().GetEntry(_pendingParameter.DocumentId);

            if (_document != null)
            {
                // The annotation must match both the page number and the annotation ID; if none
                // matches, setup stops with _annotationInfo null.
                _annotationInfo = _document.Annotation.Annotations.FirstOrDefault(a => a.Page == _pendingParameter.PageNum && a.ID == _pendingParameter.AnnotationId);
                if (_annotationInfo == null)
                    return;
                _annotationInfo.PropertyChanged += OnAnnotationInfoPropertyChanged;
                // History is kept if the user setting forces it or the note's own flag is on. The
                // cast expects MoreInfoObject to be a StickyNoteAnnotationInfo.
                _keepHistory = Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().SaveStickyNoteHistory == true ||
                    ((StickyNoteAnnotationInfo)_annotationInfo.MoreInfoObject).KeepHistory;

                RefreshList();
            }
        }

        public override void Dispose()
        {
            if (_annotationInfo != null)
            {
                // Detaches from the annotation, which can outlive this view model.
                _annotationInfo.PropertyChanged -= OnAnnotationInfoPropertyChanged;
            }

            base.Dispose();
        }

        private void OnAnnotationInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a KeepHistory change on the annotation causes the flag to be recomputed.
            if (e.PropertyName == nameof(StickyNoteAnnotationInfo.KeepHistory))
            {
                _keepHistory = Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().SaveStickyNoteHistory == true ||
                    ((StickyNoteAnnotationInfo)_annotationInfo.MoreInfoObject).KeepHistory;
                RaisePropertyChanged(() => KeepHistory);
            }
        }

        public string Title { get => Strings.UI_STICKY_NOTE_HISTORY; }

        public bool IsReadOnly
        {
            get
            {
                // The view is editable only if all of these hold: the edit-annotations add-on is
                // on, the user is not read-only, the entry allows annotating, and the annotation
                // does not forbid changes. Even then it is editable only when the document version
                // number is 0, and a null document counts as read-only.
                if (Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().AddonSupportEditAnnotations &&
                !Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().IsReadOnly &&
                Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IEntryManager>().GetEntry(DocumentId).CanAnnotate &&
                _annotationInfo?.UserCanChange != false)
                    return _document?.VersionNumber != 0;
                return true;
            }
        }

        public ICommand ChangeAnnotationCommand
        {
            get
            {
                return new MvxCommand<AnnotationInfo>(annotationInfo =>
                {
                    // Choosing the current annotation again does nothing.
                    if (_annotationInfo == annotationInfo)
                    {
                        return;
                    }

                    if (_annotationInfo != null)
                    {
                        _annotationInfo.PropertyChanged -= OnAnnotationInfoPropertyChanged;
                    }

                    _annotationInfo = annotationInfo;

                    // A null or non-note annotation navigates back; _annotationInfo has already
                    // been replaced by then.
                    if (_annotationInfo?.Type != AnnotationType.Note)
                    {
                        BackCommand.Execute(null);
                    }
                    else
                    {
                        _annotationInfo.PropertyChanged += OnAnnotationInfoPropertyChanged;
                        // Here only the note's own flag is used, without the user setting that
                        // OldStart also checks.
                        _keepHistory = ((StickyNoteAnnotationInfo)_annotationInfo.MoreInfoObject).KeepHistory;
                        RaisePropertyChanged(() => KeepHistory);
                        RefreshList();
                        RaisePropertyChanged(() => Title);
                        RaisePropertyChanged(() => IsReadOnly);
                        RaisePropertyChanged(() => CanModifyKeepHistory);
                    }
                });
            }
        }

        public string KeepHistoryText { get => Strings.UI_KEEP_HISTORY; }

        private bool _keepHistory;

        public bool KeepHistory
        {
            get => _keepHistory;
            set
            {
                _keepHistory = value;
                // PushAnnotationChangeFunc must be set before this setter runs, because Invoke on
                // a null delegate throws. The returned task is not awaited.
                _annotationInfo.SetKeepHistory(_keepHistory);
                PushAnnotationChangeFunc.Invoke(_annotationInfo);
            }
        }

        /// <summary>
        /// Set by the view to send an annotation change; the returned task yields a bool.
        /// </summary>
        public Func<AnnotationInfo, Task<bool>> PushAnnotationChangeFunc;

        public bool CanModifyKeepHistory
        {
            get
            {
                // Only changeable when the user setting is false, since with the setting on
                // history is always kept.
                return !IsReadOnly && Mvx.IoCProvider.Resolve<Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().SaveStickyNoteHistory == false;
            }
        }

        public List<StickyNoteHistoryEntry> HistoryEntries { get; set; }

        public bool IsLoading { get; set; }

        public async void RefreshList()
        {
            // Skips the call if a load is already running, or if the annotation is new and so has
            // no history on the server yet.
            if (IsLoading || _annotationInfo.IsNew)
            {
                return;
            }

            IsLoading = true;
            RaisePropertyChanged(() => IsLoading);

            GetStickyNoteHistoryListingWS wsObj = new GetStickyNoteHistoryListingWS()
            {
                RequestData = new GetStickyNoteHistoryListingRequest()
                {
                    documentId = DocumentId,
                    strPageId = _annotationInfo.PageID,
                    stickyNoteId = _annotationInfo.ID,
                }
            };

            // A true result from SendAsync produces an empty list; otherwise the response's Result
            // is used, and a null Result is treated as empty.
            if (await wsObj.SendAsync())
            {
                HistoryEntries = new List<StickyNoteHistoryEntry>();
                RaisePropertyChanged(() => HistoryEntries);
            }
            else
            {
                if (wsObj.ResponseData.Result == null)
                {
                    wsObj.ResponseData.Result = new StickyNoteHistoryEntry[] { };
                }

                HistoryEntries = new List<StickyNoteHistoryEntry>(wsObj.ResponseData.Result);
                RaisePropertyChanged(() => HistoryEntries);
            }

            // Clearing the flag and raising ShouldShowList lets the view switch from the loading
            // state to the list.
            IsLoading = false;
            RaisePropertyChanged(() => IsLoading);
            RaisePropertyChanged(() => ShouldShowList);
        }

        public bool ShouldShowList
        {
            // Shows the list only when loading is finished and there is at least one entry.
            get => !IsLoading && HistoryEntries != null && HistoryEntries.Count > 0;
        }

        /// <summary>
        /// Navigation parameter that identifies the note by document ID, page number and annotation
        /// ID.
        /// </summary>
        public class Parameter
        {
            public int DocumentId { get; set; }

            public int PageNum { get; set; }

            public int AnnotationId { get; set; }
        }
    }
}
