/*
 * Loads a document's pages from the server, or from the offline store, and keeps their per-page
 * state: size, rotation, text, search hits and annotations. Building a Document resolves its
 * entry, warns about pending uploads and calls RefreshDocumentInfo, which on success calls
 * RefreshImageDimensions. Its response handler builds DocumentPage objects, replaces Pages,
 * reloads annotations, sets Initialized and raises Refreshed. Changes to the annotation collection
 * are copied into each page's AnnotationInfos using the annotation's one-based Page. Pages use a
 * zero-based PageNum but send PageNum + 1 to the server, and they share the document's Entry and
 * Context.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Entry.Lock;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Document
{
    /// <summary>
    /// One page of a document, with its zero-based number, size, rotation, text, search hit data
    /// and the annotations on it. Changes are announced through OnRefreshed, and
    /// DocumentPageRefreshEventArgs says whether the image or the text changed.
    /// </summary>
    public class DocumentPage : UpdatableObject
    {
        /// <summary>
        /// Starts false. Document sets it from the annotation's burn-in flag when it builds the
        /// page and when that flag is switched.
        /// </summary>
        private bool _burnOnAnnotation = false;

        /// <summary>
        /// Document fills and clears this from its annotation collection. It holds only the
        /// annotations whose one-based Page points at this page.
        /// </summary>
        public ObservableCollection<AnnotationInfo> AnnotationInfos { get; private set; } = new ObservableCollection<AnnotationInfo>();

        /// <summary>
        /// Rotation and burn-in changes raise it with the image flag set; text downloads raise it
        /// with the text flag set.
        /// </summary>
        public class DocumentPageRefreshEventArgs : EventArgs
        {
            public bool IsImageRefreshed { get; private set; }
            public bool IsTextRefreshed { get; private set; }

            public DocumentPageRefreshEventArgs(bool image, bool text)
            {
                IsImageRefreshed = image;
                IsTextRefreshed = text;
            }
        }

        public DocumentPage(Entry entry, Context context, int pageNum)
        {
            Entry = entry;
            Context = context;
            PageNum = pageNum;
        }

        /// <summary>
        /// Only a real change raises a refresh, and it is marked as an image refresh; setting the
        /// value it already has raises nothing.
        /// </summary>
        public bool BurnOnAnnotation
        {
            get { return _burnOnAnnotation; }
            set
            {
                if (_burnOnAnnotation != value)
                {
                    _burnOnAnnotation = value;
                    OnRefreshed(new DocumentPageRefreshEventArgs(true, false));
                }
            }
        }
        public Context Context { get; private set; }
        public Entry Entry { get; private set; }

        /// <summary>
        /// Zero-based. Document.SyncPageNum rewrites it after pages are deleted or moved, so it
        /// matches the page's index in Pages.
        /// </summary>
        public int PageNum { get; set; }
        public long PageId { get; set; }

        public int VersionNum { get; set; }
        public bool HasImage { get; set; }

        public float Width { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// The angle the server reports, replaced by OldRotate after each successful rotation.
        /// </summary>
        public int Rotation { get; set; }


        public string Text { get; set; }
        public bool IsTextInHtmlFormat { get; set; }

        public string SearchContent { get; set; }

        /// <summary>
        /// True from the start of DownloadText until its response arrives, whether or not that
        /// response has an error.
        /// </summary>
        public bool IsDownloading { get; set; }

        /// <summary>
        /// Guards against overlapping rotations. It is set before the request is sent and cleared in
        /// the response callback, whether the request failed or not.
        /// </summary>
        public bool _isRotating { get; set; } = false;

        /// <summary>
        /// Empty if failed to download search info. In such case, shows plain text instead.
        /// </summary>
        public List<SearchResultOffset> Location { get; set; }
        /// <summary>
        /// Location and SearchHitColor are set only by the search branch of DownloadText.
        /// </summary>
        public int SearchHitColor { get; set; }

        /// <summary>
        /// Rotates the page by 90 degrees. When RWS is in use, the entry is locked first and
        /// unlocked after the rotation, whether or not it succeeded. A second call while one is
        /// running does nothing, and action runs only after a rotation that succeeds.
        /// </summary>
        public void Rotate(Action action = null)
        {
            if (_isRotating) { return; }
            var rwsManager = Mvx.IoCProvider.Resolve<IRwsManager>();
            // Chooses between the lock, rotate and unlock sequence and a direct OldRotate.
            if (rwsManager.ShouldUseRWS(RwsManager.WebServices.RotateImage))
            {
                var lockEntry = new LockEntryWS()
                {
                    RequestData = new LockEntryRequest()
                    {
                        autoCheckout = true,
                        lockEdoc = false,
                        entryID = this.Entry.Entity.EntryID
                    }
                };

                // If the lock fails, no rotation is sent, _isRotating is never set, and action
                // never runs.
                lockEntry.AddResponseCallback(res =>
                {
                    if (!res.HasError)
                    {
                        // OldRotate gets a null action so that the caller's action waits until the
                        // unlock has answered, not only until the rotate has answered.
                        OldRotate(null, rotated => {
                            var unlockEntry = new UnlockEntryWS()
                            {
                                RequestData = new UnLockEntryRequest()
                                {
                                    entryID = this.Entry.Entity.EntryID
                                }
                            };
                            // Action runs when the unlock answers, whether or not the unlock
                            // succeeded, if the rotation succeeded.
                            unlockEntry.AddResponseCallback(result =>
                            {
                                if (rotated)
                                    action?.Invoke();
                            });
                            // Sent from OldRotate's done callback, which runs after both
                            // successful and failed rotations, so the entry is unlocked either
                            // way.
                            unlockEntry.Send();

                        });
                    }
                });
               
                lockEntry.Send();
            }else
            {
                // Without RWS the action runs as soon as the rotate succeeds, with no lock held
                // around it.
                OldRotate(action);
            }
        }
        /// <summary>
        /// Sends the 90-degree rotate with the one-based page number and copies the size and angle
        /// the server returns. So a page rotated to 90 comes back with its width and height already
        /// swapped. Action runs only on success; done runs after the answer either way, told
        /// whether the rotation succeeded.
        /// </summary>
        public void OldRotate(Action action = null, Action<bool> done = null)
        {
            // The amount is always 90, so each call turns the page by a quarter. The zero-based
            // PageNum is sent as one-based, so PageNum 0 goes out as page 1.
            RotatePageWS ws = new RotatePageWS()
            {
                RequestData = new RotatePageRequest()
                {
                    amount = 90,
                    docId = Entry.Entity.EntryID,
                    pageNum = PageNum + 1
                }
            };
            ws.AddResponseCallback(wsResult =>
            {
                if (wsResult.HasError == false)
                {
                    Width = wsResult.ResponseData.Width;
                    Height = wsResult.ResponseData.Height;
                    Rotation = wsResult.ResponseData.Rotation;
                    OnRefreshed(new DocumentPageRefreshEventArgs(true, false));
                    action?.Invoke();
                }
                // Cleared before done is invoked, so a done callback that starts another rotation
                // is not blocked.
                _isRotating = false;
                done?.Invoke(!wsResult.HasError);
            });

            // Set before Send, so a reply that arrives at once clears it.
            _isRotating = true;
            ws.Send();
        }

        /// <summary>
        /// Picks the endpoint by whether Context carries a search id. Without one it fetches plain
        /// text for the page's VersionNum. With one it fetches text with hit offsets and marks it
        /// as HTML; that request carries no version. Both raise a text refresh after the response,
        /// even on error, so listeners must read Text rather than assume it changed.
        /// </summary>
        public void DownloadText()
        {
            string searchId = Context.SearchId;
            IsDownloading = true;
            // A null, empty or whitespace search id goes to the plain text branch.
            if (string.IsNullOrWhiteSpace(searchId))
            {
                GetPageTextWS ws = new GetPageTextWS()
                {
                    RequestData = new GetPageTextRequest()
                    {
                        docID = Entry.Entity.EntryID,
                        pagenum = PageNum + 1,
                        version = VersionNum
                    }
                };

                ws.AddResponseCallback(wsResult =>
                {
                    if (wsResult.HasError == false)
                    {
                        Text = wsResult.ResponseData;
                        // On an error Text and IsTextInHtmlFormat keep their earlier values.
                        IsTextInHtmlFormat = false;
                    }
                    IsDownloading = false;
                    OnRefreshed(new DocumentPageRefreshEventArgs(false, true));
                });

                ws.Send();
            }
            else
            {
                GetPageTextwithOffsetWS ws = new GetPageTextwithOffsetWS()
                {
                    RequestData = new GetPageTextwithOffsetRequest
                    {
                        docID = Entry.Entity.EntryID,
                        pagenum = PageNum + 1,
                        searchID = searchId
                    }
                };

                ws.AddResponseCallback(wsResult =>
                {
                    if (wsResult.HasError == false)
                    {
                        var response = wsResult.ResponseData;
                        Text = response.Text;
                        Location = response.Location;
                        SearchHitColor = response.SearchHitColor;
                        IsTextInHtmlFormat = true;
                        // Records which search the stored offsets belong to.
                        SearchContent = searchId;
                    }

                    IsDownloading = false;
                    OnRefreshed(new DocumentPageRefreshEventArgs(false, true));
                });

                ws.Send();
            }
        }

    }

    /// <summary>
    /// A document entry together with its pages, metadata and annotations. Initialized turns true
    /// once a load attempt has finished, whether it succeeded or failed.
    /// </summary>
    public class Document : UpdatableObject
    {
        /// <summary>
        /// Backing store for VersionNumber; zero until something sets it.
        /// </summary>
        private int _versionNumber;

        /// <summary>
        /// The offline store is keyed by both repoId and id; the online path passes only id to the
        /// entry manager.
        /// </summary>
        public Document(string repoId, int id, Context context, bool offline = false)
        {
            Entry = offline ? Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry(repoId, id) : Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id, null);
            Context = context;
            OfflineMode = offline;
            CommonInit();
        }

        public Document (int id, Context context, bool offline = false)
        {
            Entry = offline ? Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry(id) : Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id, null);
            Context = context;
            OfflineMode = offline;
            CommonInit();
        }

        /// <summary>
        /// OfflineMode is not set here, so it keeps its default of false and the document loads
        /// online.
        /// </summary>
        public Document (Entry entry, Context context)
        {
            Entry = entry;
            Context = context;
            CommonInit();
        }
        /// <summary>
        /// Pages is created first because the load handlers write into it; in offline mode
        /// RefreshDocumentInfo runs those handlers synchronously inside this call.
        /// </summary>
        private void CommonInit()
        {
            Pages = new RangeObservableCollection<DocumentPage>();
            Initialized = false;

            // The upload check comes first, so at most one of the two warnings is shown, and
            // loading goes on after either one.
            if (Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsDocumentUploading(Entry.Entity.EntryID))
            {
                Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel()
                {
                    Title = Strings.UI_WARNING,
                    Message = Strings.MSG_DOCUMENT_UPLOAD_IN_PROGRESS,
                    ShowCancel = false
                });
            }
            else if (Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsDocumentInProgress(Entry.Entity.EntryID))
            {
                Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel()
                {
                    Title = Strings.UI_WARNING,
                    Message = Strings.MSG_DOCUMENT_PROCESS_IN_PROGRESS,
                    ShowCancel = false
                });
            }

            // Runs before Metadata and Annotation are assigned. In offline mode the info handler
            // runs right here, and because OfflineMode sends it to the clear-and-finish branch,
            // offline documents never fetch page dimensions.
            RefreshDocumentInfo();

            // Reuses cached metadata for this entry when present. Otherwise it builds new metadata
            // that asks for fields, tags, links, properties, digital signature and checkout
            // detail.
            if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(Entry.Entity.EntryID))
            {
                Metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[Entry.Entity.EntryID];
            }
            else
            {
                Metadata = new Metadata.Metadata(Entry, MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE | MetadataFlags.FETCH_CHECKOUTDETAIL);
            }


            // Offline documents get no annotation object, so the annotation methods below return
            // early for them.
            if (!OfflineMode)
            {
                Annotation = new Annotation.DocumentAnnotation(Entry.Entity.EntryID, VersionNumber);
                Annotation.Refreshed += AnnotationRefreshed;
                Annotation.Annotations.CollectionChanged += OnAnnotationsCollectionChanged;
            }
        }


        /// <summary>
        /// Reacts only to burn-on switch refreshes. It copies the annotation's flag to every page,
        /// and each page raises an image refresh only if its own value changed.
        /// </summary>
        public void AnnotationRefreshed(object sender, EventArgs e)
        {
            DocumentAnnotationRefreshedEventArgs args = e as DocumentAnnotationRefreshedEventArgs;
            if (args == null ||
                args.RefreshedObject != DocumentAnnotationRefreshedEventArgs.RefreshedObjectType.BurnOnSwitch)
            {
                return;
            }

            foreach (var page in Pages)
            {
                page.BurnOnAnnotation = Annotation.BurnOnAnnotation;
            }
        }

        public Context Context { get; private set; }
        public Entry Entry { get; private set; }

        public Metadata.Metadata Metadata { get; set; }
        public Edoc Edoc { get; set; }
        public DocumentAnnotation Annotation { get; set; }

        public bool OfflineMode { get; set; }
        public bool CorruptedOfflineData { get; set; }
        /// <summary>
        /// The setter writes through to Metadata.VersionNum, so Metadata must be assigned first.
        /// Changing it does not reload anything; callers must call the refresh methods themselves.
        /// </summary>
        public int VersionNumber
        {
            get { return _versionNumber; }
            set
            {
                _versionNumber = value;
                Metadata.VersionNum = _versionNumber;
            }
        }

        /// <summary>
        /// False in offline mode even if the entity has an image. HasText does the same, while
        /// HasEdoc ignores OfflineMode.
        /// </summary>
        public bool HasImage
        {
            get
            {
                return Entry != null && Entry.Entity.HasImage && !OfflineMode;
            }
        }

        public bool HasText
        {
            get
            {
                return Entry != null && Entry.Entity.HasText && !OfflineMode;
            }
        }

        public bool HasEdoc
        {
            get
            {
                return Entry != null && (Entry.Entity.HasEdoc || Entry.Entity.HasLFImageEdoc);
            }
        }

        /// <summary>
        /// Set false by CommonInit and true at each place where loading finishes, on success or
        /// error. It is not set when offline data is found corrupted.
        /// </summary>
        public bool Initialized { get; private set; }

        public RangeObservableCollection<DocumentPage> Pages { get; private set; }

        public int NumPages
        {
            get
            {
                return (this.Pages != null)? Pages.Count : 0;
            }
        }

        #region Delete/Move document pages

        /// <summary>
        /// The indices are zero-based positions in Pages at call time. Pages are looked up before
        /// any removal, so earlier removals cannot shift later indices. For example, deleting [0,
        /// 2] from four pages leaves the old second and fourth pages, renumbered 0 and 1. An
        /// out-of-range index throws from the indexer.
        /// </summary>
        public void DeletePages(List<int> pageNums)
        {
            var list = pageNums.Select(pageNum => Pages[pageNum]).ToList();
            Pages.RemoveRange(list);

            SyncPageNum();
            OnRefreshed();
        }

        /// <summary>
        /// destPageNum is an index into the list after the selected pages are removed, and values
        /// past the end are clamped. For example, with five pages, moving [0] to 10 clamps to 4 and
        /// the page goes last. Moved pages keep the order given in pageNums.
        /// </summary>
        public void MovePages(List<int> pageNums, int destPageNum)
        {
            var list = pageNums.Select(pageNum => Pages[pageNum]).ToList();
            Pages.RemoveRange(list);
            if (destPageNum > Pages.Count)
            {
                destPageNum = Pages.Count;
            }
            Pages.InsertRange(destPageNum, list);

            SyncPageNum();
            OnRefreshed();
        }

        /// <summary>
        /// Only PageNum is renumbered; each page keeps its own AnnotationInfos, and the
        /// annotations' Page values are not touched.
        /// </summary>
        private void SyncPageNum()
        {
            if (Pages == null || Pages.Count == 0)
                return;

            for (int i = 0; i < Pages.Count; i++)
            {
                Pages[i].PageNum = i;
            }
        }
        #endregion

        #region refresh data

        /// <summary>
        /// Online, the handler runs when the server answers. Offline, stored info is handed to the
        /// handler at once. If there is none, CorruptedOfflineData is set and a refresh is raised,
        /// but Initialized stays false.
        /// </summary>
        public void RefreshDocumentInfo(Action continueaction = null)
        {
            GetDocumentInfoWS ws = new GetDocumentInfoWS
            {
                RequestData = new GetDocumentInfoRequest()
                {
                    docID = Entry.Entity.EntryID,
                    version = VersionNumber
                }
            };
            if (OfflineMode)
            {
                ws.ResponseData = Mvx.IoCProvider.Resolve<IOfflineManager>().GetDocumentInfo(Entry);
                if (ws.ResponseData == null)
                {
                    CorruptedOfflineData = true;
                    OnRefreshed();
                    return;
                }
                GetDocumentInfoResponseReceived(ws);
            }

            else
            {
                ws.AddResponseCallback(GetDocumentInfoResponseReceived);
                ws.Send();
            }
        }

        /// <summary>
        /// Copies the document's version into the annotation before reloading all annotations, so
        /// they match the version whose pages are shown.
        /// </summary>
        public void RefreshDocumentAnnotation(Action callback = null)
        {
            if (Annotation == null)
                return;

            Annotation.VersionNum = VersionNumber;
            Annotation.RefreshAllAnnotations(callback);
        }

        /// <summary>
        /// info.Page is one-based and must be between 1 and Pages.Count. Adding to the collection
        /// fires OnAnnotationsCollectionChanged, which places the annotation on its page.
        /// </summary>
        public void AddAnnotationInfo(AnnotationInfo info)
        {
            if (Annotation == null || Annotation.Annotations == null || info == null ||
                info.Page < 1 || info.Page > Pages.Count)
                return;

            Annotation.Annotations.Add(info);
        }

        public void RemoveAnnotationInfo(AnnotationInfo info)
        {
            if (Annotation == null || Annotation.Annotations == null || info == null ||
                info.Page < 1 || info.Page > Pages.Count)
                return;

            Annotation.Annotations.Remove(info);
        }

        /// <summary>
        /// Reset rebuilds every page's list. Add, Remove and Replace drop the old items before
        /// adding the new ones, so a Replace moves an annotation between pages. Move is ignored.
        /// </summary>
        private void OnAnnotationsCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    ReloadPageAnnotationInfos();
                    break;

                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems != null)
                    {
                        foreach (var item in e.OldItems)
                        {
                            RemovePageAnnotationInfo(item as AnnotationInfo);
                        }
                    }
                    if (e.NewItems != null)
                    {
                        foreach (var item in e.NewItems)
                        {
                            AddPageAnnotationInfo(item as AnnotationInfo);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The one-based Page maps to index Page - 1, so page 1 goes into Pages[0]. The Contains
        /// check keeps an annotation from being listed twice on a page.
        /// </summary>
        private void AddPageAnnotationInfo(AnnotationInfo info)
        {
            if (info != null &&
                info.Page <= Pages.Count &&
                !Pages[info.Page - 1].AnnotationInfos.Contains(info))
            {
                Pages[info.Page - 1].AnnotationInfos.Add(info);
            }
        }

        private void RemovePageAnnotationInfo(AnnotationInfo info)
        {
            if (info != null &&
                info.Page <= Pages.Count &&
                Pages[info.Page - 1].AnnotationInfos.Contains(info))
            {
                Pages[info.Page - 1].AnnotationInfos.Remove(info);
            }
        }

        /// <summary>
        /// Clears every page first, then places each annotation again, skipping any whose page is
        /// beyond the current page count.
        /// </summary>
        private void ReloadPageAnnotationInfos()
        {
            foreach (DocumentPage page in Pages.ToArray())
            {
                page.AnnotationInfos.Clear();
            }
            if (Annotation != null && Annotation.Annotations != null)
            {
                foreach (AnnotationInfo info in Annotation.Annotations)
                {
                    if (info.Page <= Pages.Count)
                    {
                        Pages[info.Page - 1].AnnotationInfos.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// Either ends the load or passes on to RefreshImageDimensions.
        /// </summary>
        private void GetDocumentInfoResponseReceived(IWebService<GetDocumentInfoResponse> response)
        {
            if (response.HasError)
            {
                // When the error message contains 9013, it shows the access-denied dialog and
                // turns off the service's own alert. When the dialog closes, it publishes a
                // CloseEntryMessage for this entry and only then sets Initialized.
                if (response.Error.Message.Contains(9013.ToString()))
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel()
                    {
                        Title = Strings.UI_ERROR,
                        Message = Strings.MSG_ACCESS_DENIED,
                        ShowCancel = false
                    }, dialogResult =>
                    {
                        var msg = new CloseEntryMessage(this)
                        {
                            EntriesToClose = new List<Entry>()
                            {
                                Entry
                            }
                        };
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(msg);
                        Initialized = true;
                    });
                    response.ShouldShowAlert = false;
                }
                else
                {
                    Initialized = true;
                    Pages.Clear();
                    OnRefreshed();
                }
                return;
            }
            else if (response.ResponseData.NumPages == 0 || OfflineMode)
            {
                Initialized = true;
                Pages.Clear();
                OnRefreshed();
                return;
            }

            RefreshImageDimensions();
        }

        /// <summary>
        /// With AddonSupportGetPageId enabled it asks for full page info, which includes ids,
        /// rotation and resolution; otherwise it asks for a plain dimension list. The response type
        /// chooses which handler overload runs.
        /// </summary>
        public void RefreshImageDimensions()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGetPageId)
            {
                var getPageInfomrationWs = new GetAllPagesInfoWS
                {
                    RequestData = new GetAllPagesInfoRequest()
                    {
                        docID = Entry.Entity.EntryID,
                        version = VersionNumber
                    }
                };

                if (OfflineMode)
                {
                    if (getPageInfomrationWs.ResponseData == null)
                    {
                        CorruptedOfflineData = true;
                        OnRefreshed();
                        return;
                    }
                    GetImageDimensionsResponseReceived(getPageInfomrationWs);
                }
                else
                {
                    getPageInfomrationWs.AddResponseCallback(GetImageDimensionsResponseReceived);
                    getPageInfomrationWs.Send();
                }
            }
            else
            {
                GetImageDimensionWS ws = new GetImageDimensionWS
                {
                    RequestData = new GetImageDimensionRequest()
                    {
                        docID = Entry.Entity.EntryID
                    }
                };

                if (OfflineMode)
                {
                    ws.ResponseData = Mvx.IoCProvider.Resolve<IOfflineManager>().GetImageDimension(Entry);
                    if (ws.ResponseData == null)
                    {
                        CorruptedOfflineData = true;
                        OnRefreshed();
                        return;
                    }
                    GetImageDimensionsResponseReceived(ws);
                }
                else
                {
                    ws.AddResponseCallback(GetImageDimensionsResponseReceived);
                    ws.Send();
                }
            }
        }

        /// <summary>
        /// Pages are numbered by their position in the response. ResetRange replaces the whole
        /// collection, and annotations are reloaded afterwards because they are placed onto Pages
        /// by index.
        /// </summary>
        private void GetImageDimensionsResponseReceived(IWebService<List<GetImageDimensionResponse>> response)
        {
            if (response.HasError)
            {
                Initialized = true;
                OnRefreshed();
                return;
            }

            List<DocumentPage> newPageList = new List<DocumentPage>();
            int pageNum = 0;
            foreach (var dim in response.ResponseData)
            {
                DocumentPage newPage = new DocumentPage(Entry, Context, pageNum)
                {
                    HasImage = !dim.IsEmpty,
                    Width = dim.Width,
                    Height = dim.Height,
                    BurnOnAnnotation = (Annotation != null) ? Annotation.BurnOnAnnotation : false,
                    VersionNum = VersionNumber
                };
                newPageList.Add(newPage);
                pageNum++;
            }

            Pages.ResetRange(newPageList);

            RefreshDocumentAnnotation();

            Initialized = true;
            OnRefreshed();
        }

        /// <summary>
        /// Numbers come from the server's one-based PageNumber, so page 1 becomes PageNum 0. Sizes
        /// pass through GetPageDim so that resolution and rotation are taken into account.
        /// </summary>
        private void GetImageDimensionsResponseReceived(IWebService<List<PageInfo>> response)
        {
            if (response.HasError)
            {
                Initialized = true;
                OnRefreshed();
                return;
            }

            List<DocumentPage> newPageList = new List<DocumentPage>();
            int pageNum = 0;
            foreach (var dim in response.ResponseData)
            {
                DocumentPage newPage = new DocumentPage(Entry, Context, dim.PageNumber - 1)
                {
                    HasImage = dim.HasImage,
                    PageId = dim.PageId,
                    Rotation = dim.ImageRotationAngle,
                    BurnOnAnnotation = (Annotation != null) ? Annotation.BurnOnAnnotation : false,
                    VersionNum = VersionNumber
                };

                var pagedim = GetPageDim(dim);
                newPage.Width = pagedim.Item1;
                newPage.Height = pagedim.Item2;

                newPageList.Add(newPage);
                pageNum++;
            }

            Pages.ResetRange(newPageList);

            RefreshDocumentAnnotation();

            Initialized = true;
            OnRefreshed();
        }

        /// <summary>
        /// Scales the lower-resolution axis so that pixels come out square. For example, 1700×1100
        /// at xRes 200 and yRes 100 gives a ratio of 2, so the height becomes 2200. With xRes 100
        /// and yRes 200 the ratio is 0.5, the adjustment is 2, and the width is doubled instead.
        /// Equal resolutions, or a yRes of 0, leave the size unchanged.
        /// </summary>
        static Tuple<int, int> GetPageDim(PageInfo page)
        {
            int width = page.ImageWidth;
            int height = page.ImageHeight;
            int xRes = page.ImageXResolution;
            int yRes = page.ImageYResolution;
            // Apply resolution to image dimensions;

            if (xRes != yRes && yRes != 0)
            {
                float ratio = (float)xRes / yRes;
                float adjustment = (ratio < 1) ? 1 / ratio : ratio;

                if (xRes > yRes)
                {
                    height = (int)(height * adjustment);
                }
                else
                {
                    width = (int)(width * adjustment);
                }
            }

            // Angles of 90 or 270 swap width and height, so 1700×2200 becomes 2200×1700; an angle
            // of 180 keeps the order.
            if (page.ImageRotationAngle % 180 != 0)
            {
                int temp = width;
                width = height;
                height = temp;
            }

            return new Tuple<int, int>(width, height);
        }

        #endregion refresh data
    }
}
