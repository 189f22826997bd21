/*
 * Wraps a repository entry record (Entity) and its optional permission record, and turns them into
 * display values, permission checks and server calls that the UI binds to. Lock, unlock, refresh
 * and path requests build a web-service object, attach a response callback and send it; on success
 * they update Entity and then raise a refresh event. Parent, shortcut and template lookups go
 * through managers resolved from the MvvmCross IoC container on each call. Upload progress flows
 * in through the UploadInfo callback and goes out as property-change notifications on the main
 * thread when someone is subscribed, or as a single refresh event otherwise.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Entry.Lock;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    public partial class Entry : BaseEntry<EntryEntity>, IOfflineEntity
    {
        /// <summary>
        /// Null when the entry was built without permission data; every Can* permission property
        /// then returns true.
        /// </summary>
        public EntryPermissionEntity PermissionEntity { get; private set; }
        public String SmallIconImage { get; private set; }
        public String LargeIconImage { get; private set; }

        /// <summary>
        /// Backing field for UploadInfo; read through the property so the progress callback stays
        /// attached to whichever upload is current.
        /// </summary>
        private Contracts.Upload _uploadInfo;
        /// <summary>
        /// Setting a new upload detaches RefreshUploadProgress from the previous one and attaches
        /// it to the new one, so only one upload drives this entry's progress notifications.
        /// </summary>
        public Contracts.Upload UploadInfo
        {
            get
            {
                return this._uploadInfo;
            }
            set
            {
                // Returning early on the same reference avoids clearing and then re-registering
                // the callback on an unchanged upload.
                if (this._uploadInfo == value)
                {
                    return;
                }
                if (this._uploadInfo != null)
                {
                    this._uploadInfo.SetUpdateAction(null);
                }
                this._uploadInfo = value;
                if (this._uploadInfo != null)
                {
                    this._uploadInfo.SetUpdateAction(this.RefreshUploadProgress);
                }
            }
        }

        /// <summary>
        /// permissionEntity defaults to null, which makes every permission check permissive until
        /// permission data is supplied.
        /// </summary>
        public Entry(EntryEntity entity, EntryPermissionEntity permissionEntity = null)
        {
            this.Entity = entity;
            this.PermissionEntity = permissionEntity;
        }

        /// <summary>
        /// Keeps the existing Entity object and copies the new values into it through
        /// ApplyProperties, so the reference held here does not change. The entity is adopted
        /// outright only when none was set. Either way, listeners get a refresh.
        /// </summary>
        public void UpdateEntityProperties(EntryEntity entity)
        {
            if (this.Entity == null)
            {
                this.Entity = entity;
            }
            else
            {
                this.Entity.ApplyProperties(entity);
            }
            this.OnRefreshed();
        }

        /// <summary>
        /// Resolves a shortcut to the entry it points at by looking up ShortcutTgtID in the entry
        /// manager. With recursive set, it keeps following shortcut-to-shortcut chains until it
        /// reaches a non-shortcut. It returns null when a target is not found, and the entry itself
        /// when it is not a shortcut. This reads Entity.IsShortcut directly, so the demo-mode
        /// exception list in the IsShortcut property does not apply here.
        /// </summary>
        public Entry GetTargetEntry(bool recursive)
        {
            if (this.Entity != null && this.Entity.IsShortcut)
            {
                Entry targetEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(this.Entity.ShortcutTgtID, null);
                if (recursive && targetEntry != null)
                {
                    return targetEntry.GetTargetEntry(true);
                }
                else
                {
                    return targetEntry;
                }
            }
            return this;
        }

        public void RefreshEntryInfo()
        {
            // The response is not examined here and no alert is shown. The request is only sent.
            new GetEntryInfoWS()
            {
                RequestData = new GetEntryInfoRequest() { entryIds = new List<int>() { this.Entity.EntryID } },
                ShouldShowAlert = false
            }.Send();
        }

        /// <summary>
        /// Same request as the overload above, but continueAction runs once the response arrives,
        /// whether or not it carries an error.
        /// </summary>
        public void RefreshEntryInfo(Action continueAction)
        {
            GetEntryInfoWS wsObj = new GetEntryInfoWS()
            {
                RequestData = new GetEntryInfoRequest() { entryIds = new List<int>() { this.Entity.EntryID } },
                ShouldShowAlert = false
            };
            // The callback ignores the result, so callers cannot tell success from failure through
            // continueAction.
            wsObj.AddResponseCallback((result) =>
            {
                continueAction();
            });
            wsObj.Send();
        }

        public void ChangeName(String name)
        {
            this.Entity.Name = name;
            this.OnRefreshed(new EntryRenamedEventArgs(this));
        }

        public void Refresh()
        {
            this.OnRefreshed(new EntryRefreshedEventArgs(this));
        }

        /// <summary>
        /// Awaitable lock with no RWS or partial-locking handling. It returns false when the
        /// SendAsync result is true or the server's ResponseData is false. Only otherwise does it
        /// mark Entity as locked, raise a refresh and return true.
        /// </summary>
        public async Task<bool> LockEntryAsync()
        {
            LockEntryWS wsObj = new LockEntryWS()
            {
                RequestData = new LockEntryRequest() { entryID = this.Entity.EntryID },
                ShouldShowAlert = false
            };
            if ((await wsObj.SendAsync()) || !wsObj.ResponseData)
            {
                return false;
            }
            this.Entity.IsLocked = true;
            this.OnRefreshed();
            return true;
        }

        /// <summary>
        /// Callback-based lock. When the RWS manager says RWS locking is in use, it reports success
        /// at once without contacting the server. On a successful response, IsLocked is set and
        /// listeners are refreshed before the callback runs.
        /// </summary>
        public void LockEntry(Action<bool> callback, bool lockEdoc = true)
        {
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWSLock)
            {
                callback?.Invoke(true);
                return;
            }
            LockEntryWS wsObj = new LockEntryWS()
            {
                RequestData = Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportPartialLocking && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportPartialLocking
                ? new LockEntryRequest() { entryID = this.Entity.EntryID, lockEdoc = lockEdoc }
                : new LockEntryRequest() { entryID = this.Entity.EntryID },
                ShouldShowAlert = false
            };
            wsObj.AddResponseCallback((wsResult) =>
            {
                // A transport error and a false ResponseData both count as failure and leave
                // IsLocked unchanged.
                if (wsResult.HasError || !wsResult.ResponseData)
                {
                    callback?.Invoke(false);
                }
                else
                {
                    this.Entity.IsLocked = true;
                    this.OnRefreshed();
                    callback?.Invoke(true);
                }
            });
            wsObj.Send();
        }

        /// <summary>
        /// Mirrors LockEntry: it short-circuits with success under RWS locking and sends the
        /// optional Comment with the unlock request. On success it clears IsLocked and refreshes
        /// before invoking the callback.
        /// </summary>
        public void UnLockEntry(Action<bool> callback = null, String Comment = null)
        {
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWSLock)
            {
                callback?.Invoke(true);
                return;
            }
            UnlockEntryWS wsObj = new UnlockEntryWS()
            {
                RequestData = new UnLockEntryRequest() { entryID = this.Entity.EntryID, comment = Comment},
                ShouldShowAlert = false
            };
            wsObj.AddResponseCallback((wsResult) =>
            {
                if (wsResult.HasError || !wsResult.ResponseData)
                {
                    callback?.Invoke(false);
                }
                else
                {
                    this.Entity.IsLocked = false;
                    this.OnRefreshed();
                    callback?.Invoke(true);
                }
            });
            wsObj.Send();
        }

        /// <summary>
        /// Unlocks through OriginalUnlockEntryWS. Unlike UnLockEntry, it does not check the RWS
        /// lock setting and sends no comment. Success and failure handling are the same.
        /// </summary>
        public void OrininalUnLockEntry(Action<bool> callback)
        {
            OriginalUnlockEntryWS wsObj = new OriginalUnlockEntryWS()
            {
                RequestData = new UnLockEntryRequest() { entryID = this.Entity.EntryID },
                ShouldShowAlert = false
            };

            wsObj.AddResponseCallback((wsResult) =>
            {
                if (wsResult.HasError || !wsResult.ResponseData)
                {
                    callback?.Invoke(false);
                }
                else
                {
                    this.Entity.IsLocked = false;
                    this.OnRefreshed();
                    callback?.Invoke(true);
                }
            });
            wsObj.Send();
        }

        /// <summary>
        /// Fallback color table used when a template has no explicit color. TemplateID selects a
        /// slot, cycling every seven IDs.
        /// </summary>
        public static readonly List<int> ColorMap = new List<int> { 11, 1, 5, 9, 6, 10, 4 };

        /// <summary>
        /// Returns 0 without a template. If the template has a nonzero color, the template manager
        /// converts it to an index. Otherwise a slot is taken from ColorMap, for example TemplateID
        /// 9 gives (9 - 1) % 7 = 1, so ColorMap[1] = 1.
        /// </summary>
        public int ColorIndex
        {
            get
            {
                if (!this.HasTemplate)
                {
                    return 0;
                }
                int templateColor = this.Entity.TemplateColor;
                if (templateColor != 0)
                {
                    return Mvx.IoCProvider.Resolve<ITemplateManager>().GetIndexFromColor(templateColor);
                }
                return Entry.ColorMap[(this.Entity.TemplateID - 1) % Entry.ColorMap.Count];
            }
        }

        /// <summary>
        /// Counterpart of ColorIndex that yields a color value. A nonzero TemplateColor is returned
        /// as is; otherwise the ColorMap slot chosen by TemplateID is turned into a color by the
        /// template manager. Without a template the result is 0.
        /// </summary>
        public int ColorBGR
        {
            get
            {
                if (!this.HasTemplate)
                {
                    return 0;
                }
                int templateColor = this.Entity.TemplateColor;
                if (templateColor != 0)
                {
                    return templateColor;
                }
                return Mvx.IoCProvider.Resolve<ITemplateManager>().GetColorFromIndex(Entry.ColorMap[(this.Entity.TemplateID - 1) % Entry.ColorMap.Count]);
            }
        }

        /// <summary>
        /// A TemplateID of 0 or below means no template, and that guard keeps the (TemplateID - 1)
        /// modulo in the color properties from going negative.
        /// </summary>
        public bool HasTemplate
        {
            get
            {
                return this.Entity != null && this.Entity.TemplateID > 0;
            }
        }

        /// <summary>
        /// Chooses icon file names. The order of checks matters: the root entry wins first, then
        /// folder kinds, then the file extension.
        /// </summary>
        public void UpdateImages()
        {
            // Compared by reference against the context manager's root entry. In this case only
            // the small icon is set, and LargeIconImage keeps its previous value.
            if (object.ReferenceEquals(this, Mvx.IoCProvider.Resolve<IContextManager>().RootEntry))
            {
                this.SmallIconImage = "edoc.png";
                return;
            }
            if (this.Entity.IsFolder)
            {
                if (this.Entity.IsRecordSeries)
                {
                    this.SmallIconImage = "recordSeries.png";
                    this.LargeIconImage = "recordSeries_map.png";
                    return;
                }
                else if (this.Entity.IsRecordFolder)
                {
                    this.SmallIconImage = "recordFolder.png";
                    this.LargeIconImage = "recordFolder_map.png";
                    return;
                }
                this.SmallIconImage = "folder.png";
                this.LargeIconImage = "folder_map.png";
                return;
            }
            // A document with a blank extension falls back to generic document icons.
            if (String.IsNullOrWhiteSpace(this.Entity.Extension))
            {
                this.SmallIconImage = "smallDoc_11.png";
                this.LargeIconImage = "bigDocuments_11.png";
                return;
            }
            // Builds icon names from the extension as stored, for example "pdf" gives
            // "pdf_32x32.png" and "pdf_64x64.png".
            this.SmallIconImage = this.Entity.Extension + "_32x32.png";
            this.LargeIconImage = this.Entity.Extension + "_64x64.png";
        }

        /// <summary>
        /// Does nothing when Entity is null. Otherwise it stores the template fields and then
        /// notifies every property derived from them.
        /// </summary>
        public void UpdateTemplateInfo(int id, String name, int color)
        {
            if (this.Entity != null)
            {
                this.Entity.TemplateID = id;
                this.Entity.TemplateName = name;
                this.Entity.TemplateColor = color;
                // With subscribers, each dependent property (name, HasTemplate and both color
                // properties) is raised individually on the main thread. Without subscribers, one
                // general refresh event is raised instead.
                if (this.PropertyChangedSubscribed)
                {
                    MvvmCross.Base.MvxSingleton<MvvmCross.Base.IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() =>
                    {
                        this.OnPropertyChanged("Entity.TemplateName", true);
                        this.OnPropertyChanged("HasTemplate", true);
                        this.OnPropertyChanged("ColorBGR", true);
                        this.OnPropertyChanged("ColorIndex", true);
                    });
                }
                else
                {
                    this.OnRefreshed();
                }
            }
        }

        /// <summary>
        /// LastDate feeds both date strings, so both are re-notified, or one refresh is raised when
        /// nobody is subscribed to property changes.
        /// </summary>
        public void UpdateLastDate(DateTime lastDate)
        {
            this.Entity.LastDate = lastDate;
            if (this.PropertyChangedSubscribed)
            {
                MvvmCross.Base.MvxSingleton<MvvmCross.Base.IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() =>
                {
                    this.OnPropertyChanged("LastDateString", true);
                    this.OnPropertyChanged("OfflineCopiedString", true);
                });
            }
            else
            {
                this.OnRefreshed();
            }
        }

        /// <summary>
        /// Supplies the base class with entry-specific event args that carry the changed property
        /// name.
        /// </summary>
        protected override EventArgs GetEventArgs(String propertyName)
        {
            return new EntryRefreshedEventArgs(this) { PropertyName = propertyName };
        }

        /// <summary>
        /// Walks up through ParentID via the entry manager and inserts each parent at the front, so
        /// the list runs from the top-most ancestor down to the direct parent. The walk stops at a
        /// ParentID of 0, at an unknown parent, or after adding the context's root entry. Example:
        /// C under B under A, with A at ParentID 0, gives [A, B].
        /// </summary>
        public List<Entry> GetAncestors()
        {
            List<Entry> ancestors = new List<Entry>();
            Entry curEntry = this;
            // The root check is made on the entry being walked from, so the root is still added as
            // an ancestor when it is reached as a parent.
            while (curEntry != null && curEntry.Entity != null && curEntry.Entity.ParentID != 0 && !object.ReferenceEquals(Mvx.IoCProvider.Resolve<IContextManager>().RootEntry, curEntry))
            {
                curEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(curEntry.Entity.ParentID, null);
                if (curEntry != null)
                {
                    ancestors.Insert(0, curEntry);
                }
            }
            return ancestors;
        }

        /// <summary>
        /// Follows the same parent chain as GetAncestors and returns true as soon as any entry on
        /// it has ParentID 1. It returns false when the chain ends at 0, hits an unknown parent or
        /// reaches the context root first.
        /// </summary>
        public bool IsConnectedToRepositoryRoot
        {
            get
            {
                Entry parentEntry = this;
                // Handles the direct case before the loop, which also covers an entry that is
                // itself the context root.
                if (parentEntry.Entity?.ParentID == 1)
                {
                    return true;
                }
                while (parentEntry != null && parentEntry.Entity?.ParentID > 0 && !object.ReferenceEquals(Mvx.IoCProvider.Resolve<IContextManager>().RootEntry, parentEntry))
                {
                    if (parentEntry.Entity.ParentID == 1)
                    {
                        return true;
                    }
                    parentEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(parentEntry.Entity.ParentID, null);
                }
                return false;
            }
        }

        /// <summary>
        /// Built locally from cached ancestors, for example [A, B] gives "A\B". No server call is
        /// made, so missing parents shorten the path.
        /// </summary>
        public String Path
        {
            get
            {
                return String.Join("\\",
                    this.GetAncestors().Select((e) => e.Entity.Name));
            }
        }

        /// <summary>
        /// Appends the entry's own name to Path and adds the separator only when Path is not blank,
        /// for example "A\B\C", or just "C" at the top level.
        /// </summary>
        public String FullPath
        {
            get
            {
                return this.Path + (String.IsNullOrWhiteSpace(this.Path) ? "" : "\\") + this.Entity.Name;
            }
        }

        /// <summary>
        /// Asks the server for the entry's path instead of using the local FullPath. The error or
        /// the path string goes to the matching action, and either action may be null.
        /// </summary>
        public void GetFullPathToRoot(Action<String> successAction, Action<Error> failAction)
        {
            GetEntryPathWS wsObj = new GetEntryPathWS
            {
                RequestData = new GetEntryPathRequest()
                {
                    entryID = this.Entity.EntryID
                },
                ShouldShowAlert = false
            };
            wsObj.AddResponseCallback((result) =>
            {
                if (result.HasError)
                {
                    failAction?.Invoke(result.Error);
                }
                else
                {
                    successAction?.Invoke(result.ResponseData);
                }
            });
            wsObj.Send();
        }

        /// <summary>
        /// DateTime.MinValue is treated as "no date" and yields an empty string; otherwise the
        /// local time is rendered as a relative time-span string.
        /// </summary>
        public String LastDateString
        {
            get
            {
                if (this.Entity == null || this.Entity.LastDate == DateTime.MinValue)
                {
                    return String.Empty;
                }
                return this.Entity.LastDate.ToLocalTime().GetTimeSpanString();
            }
        }

        /// <summary>
        /// Same MinValue rule as LastDateString, with the relative time inserted into the localized
        /// "copied" format.
        /// </summary>
        public String OfflineCopiedString
        {
            get
            {
                if (this.Entity == null || this.Entity.OfflineCopiedDate == DateTime.MinValue)
                {
                    return String.Empty;
                }
                return String.Format(Strings.UI_COPIED_FOMATTER, this.Entity.OfflineCopiedDate.ToLocalTime().GetTimeSpanString());
            }
        }

        /// <summary>
        /// Offline entries show when they were copied; other entries show their last date.
        /// </summary>
        public String DateString
        {
            get
            {
                if (this.Entity != null)
                {
                    if (this.Entity.IsOffline)
                    {
                        return this.OfflineCopiedString;
                    }
                    return this.LastDateString;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Unlike Entity.IsShortcut, this reports false in demo mode for entries listed in the
        /// entry manager's ExceptionEntryIds.
        /// </summary>
        public bool IsShortcut
        {
            get
            {
                return this.Entity != null && this.Entity.IsShortcut
                    && (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode
                    || !Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(this.Entity.EntryID));
            }
        }

        #region Local
        /// <summary>
        /// Registered as the upload's update action by the UploadInfo setter. It re-notifies every
        /// upload-derived property on the main thread, or raises a single refresh when no one
        /// subscribes.
        /// </summary>
        public void RefreshUploadProgress()
        {
            if (this.PropertyChangedSubscribed)
            {
                this.InvokeOnMainThread(() =>
                {
                    this.OnPropertyChanged("IsCompleted");
                    this.OnPropertyChanged("IsPaused");
                    this.OnPropertyChanged("UploadedToAddon");
                    this.OnPropertyChanged("Percentage");
                    this.OnPropertyChanged("TotalPercentage");
                    this.OnPropertyChanged("PercentageString");
                    this.OnPropertyChanged("CompleteString");
                });
            }
            else
            {
                this.OnRefreshed();
            }
        }

        /// <summary>
        /// An entry without upload info counts as completed.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return this.UploadInfo == null || this.UploadInfo.Completed;
            }
        }

        public bool IsPaused
        {
            get
            {
                // Reflects the shared upload queue's pause state, not anything specific to this
                // entry.
                return Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsPaused;
            }
        }

        public bool UploadedToAddon
        {
            get
            {
                // True with no upload info, with a total of zero, or once UploadedCount reaches
                // TotalCount. It marks the switch from the upload phase to the processing phase.
                return this.UploadInfo == null || this.UploadInfo.TotalCount == 0 || this.UploadInfo.UploadedCount == this.UploadInfo.TotalCount;
            }
        }

        /// <summary>
        /// With no upload info the result is 100, and with a zero total it is 0. On servers at WS
        /// 1030 and up, the upload phase fills 0–80 and the processing phase fills 80–100.
        /// </summary>
        public float Percentage
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
                {
                    if (this.UploadInfo != null)
                    {
                        if (this.UploadInfo.TotalCount != 0)
                        {
                            if (!UploadedToAddon)
                            {
                                // For example, 5 of 10 uploaded gives 5 * 80 / 10 = 40.
                                return ((float)(UploadInfo.UploadedCount * 80) / (float)(UploadInfo.TotalCount));
                            }
                            else
                            {
                                // Processed and completed counts each run up to TotalCount, hence
                                // the division by 2. For example, with total 10, processed 4 and
                                // completed 2: 80 + 6 * 20 / 10 / 2 = 86, reaching 100 when both
                                // equal the total.
                                return 80f + (float)((UploadInfo.ProcessedCount + UploadInfo.CompletedCount) * 20) / (float)(UploadInfo.TotalCount) / 2;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 100;
                    }
                }
                else
                {
                    // Older servers use the full 0–100 range for the upload phase, then restart
                    // from 0 for the processing phase.
                    if (this.UploadInfo != null)
                    {
                        if (this.UploadInfo.TotalCount != 0)
                        {
                            if (!UploadedToAddon)
                            {
                                return ((float)(UploadInfo.UploadedCount * 100) / (float)(UploadInfo.TotalCount));
                            }
                            else
                            {
                                // For example, with total 10, processed 4 and completed 2: 6 * 100
                                // / 10 / 2 = 30.
                                return (float)((UploadInfo.ProcessedCount + UploadInfo.CompletedCount) * 100) / (float)(UploadInfo.TotalCount) / 2;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 100;
                    }
                }
            }
        }

        /// <summary>
        /// Averages the three counts over the total, for example total 10, uploaded 10, processed 5
        /// and completed 0 gives 150 / 10 / 3 = 50. It is 100 with no upload info and 0 with a zero
        /// total.
        /// </summary>
        public float TotalPercentage
        {
            get
            {
                if (this.UploadInfo != null)
                {
                    if (this.UploadInfo.TotalCount != 0)
                    {
                        return (float)((UploadInfo.ProcessedCount + UploadInfo.CompletedCount + UploadInfo.UploadedCount) * 100) / (float)(UploadInfo.TotalCount) / 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 100;
                }
            }
        }

        public String PercentageString
        {
            get
            {
                // Picks the processing or uploading wording by phase. The cast truncates rather
                // than rounds, so 86.7 is shown as 86.
                return String.Format(this.UploadedToAddon ? Strings.UI_PROCESSING_PERCENTAGE_FORMATTER : Strings.UI_UPLOADING_PERCENTAGE_FORMATTER, (int)this.Percentage);
            }
        }

        public String CompleteString
        {
            get
            {
                // The completion time is formatted in local time. With no upload info, an empty
                // string is placed in the format instead.
                return String.Format(Strings.UI_UPLOAD_COMPLETE, this.UploadInfo == null ? String.Empty : Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(this.UploadInfo.CompleteTime.ToLocalTime()));
            }
        }
        #endregion  

        /// <summary>
        /// Assigning a job always raises a refresh, even when the same job is set again.
        /// </summary>
        public PrintJob PrintJob
        {
            get
            {
                return this._job;
            }
            set
            {
                this._job = value;
                this.OnRefreshed();
            }
        }

        private PrintJob _job;

        /// <summary>
        /// Both hit-support flags come from addon settings and do not depend on this entry.
        /// </summary>
        public bool IsHTMLSupported
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasHTMLContextHitFeature;
            }
        }

        public bool IsDetailedContextHitSupported
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDetailedSearchResultContext;
            }
        }

        /// <summary>
        /// Never returns null, so bindings get an empty string when there is no entity or hit text.
        /// </summary>
        public String FirstHit
        {
            get
            {
                if (this.Entity == null)
                {
                    return String.Empty;
                }
                else
                {
                    return this.Entity.FirstHit ?? String.Empty;
                }
            }
        }

        /// <summary>
        /// Zero hits yields empty, one hit uses the singular string, and more are formatted with
        /// the count. Any other value, including a negative one, falls through to empty.
        /// </summary>
        public String HitCountString
        {
            get
            {
                if (this.Entity != null)
                {
                    int hitCount = this.Entity.HitCount;
                    if (hitCount == 0)
                    {
                        return String.Empty;
                    }
                    if (hitCount == 1)
                    {
                        return Strings.UI_ONE_HIT;
                    }
                    if (hitCount > 1)
                    {
                        return String.Format(Strings.UI_HITS_FORMATTER, hitCount);
                    }
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Shows a distance only when both the addon and the server support geolocation and the
        /// current search includes a geo location. Otherwise it returns an empty string.
        /// </summary>
        public String DistanceString
        {
            get
            {
                SearchPlayground searchPlayground = Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground;
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation && searchPlayground?.HasGeoLocationSearch == true)
                {
                    // The Haversine result is in kilometers and is converted to meters for
                    // SearchDistance, for example 1.5 km gives 1500 m.
                    double dist = MathUtil.CalculateHaversineInKm(this.Entity.Latitude, this.Entity.Longitude, searchPlayground.Latitude, searchPlayground.Longitude);
                    return new SearchDistance() { Number = dist * 1000, Unit = DistanceUnit.Meter }.ToString();
                }
                return "";
            }
        }

        /// <summary>
        /// Gate for all Can* properties below: a missing or blank permission string means no
        /// restrictions are known, so each check returns true.
        /// </summary>
        public bool HasPermissionString
        {
            get
            {
                return PermissionEntity != null && !String.IsNullOrWhiteSpace(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanBrowseFolder
        {
            get
            {
                // Each permission property follows this pattern: it is permissive without a
                // permission string, and otherwise it asks PermissionStringParser about the
                // corresponding right.
                return !this.HasPermissionString || PermissionStringParser.CanBrowseFolder(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanReadEntry
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanReadEntry(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanModifyContents
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanModifyContents(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanAppendData
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanAppendData(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanDeleteEntry
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanDeleteEntry(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanRenameEntry
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanRenameEntry(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanDeletePages
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanDeletePages(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanSeeAnnotations
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanSeeAnnotations(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanAnnotate
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanAnnotate(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanSeeThroughRedaction
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanSeeThroughRedaction(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanWriteMetadata
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanWriteMetadata(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanCreateDocument
        {
            get
            {
                // Record series never allow document creation, whatever the permission string
                // says.
                return !this.Entity.IsRecordSeries && (!this.HasPermissionString || PermissionStringParser.CanCreateDocument(this.PermissionEntity.PermissionsString));
            }
        }

        public bool CanCreateFolder
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanCreateFolder(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanReadEntrySecurity
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanReadEntrySecurity(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanWriteEntrySecurity
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanWriteEntrySecurity(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanChangeEntryOwner
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanChangeEntryOwner(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanSeeLastReviewDate
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanSeeLastReviewDate(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanFreezeOrUnfreeze
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanFreezeOrUnfreeze(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanSetEventTime
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanSetEventTime(this.PermissionEntity.PermissionsString);
            }
        }

        public bool CanCloseOrReopenFolder
        {
            get
            {
                return !this.HasPermissionString || PermissionStringParser.CanCloseOrReopenFolder(this.PermissionEntity.PermissionsString);
            }
        }

        /// <summary>
        /// Builds a new thumbnail cache request on every read for page 1 at 250x250. Servers at WS
        /// 1010 and up get GetThumbnailnewWS; older ones get GetThumbnailWS with the equivalent
        /// fields.
        /// </summary>
        public FileCacheRequest ImageRequest
        {
            get
            {
                FileCacheRequest cacheReq = new FileCacheRequest(Entity.EntryID, Contracts.FileCacheType.Thumbnail, "");
                cacheReq.HttpRequest = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp
                    ? (IWebService)new GetThumbnailnewWS()
                    {
                        RequestData = new GetThumbnailnewRequest()
                        {
                            docID = this.Entity.EntryID,
                            pageNum = 1,
                            w = 250,
                            h = 250,
                            search = "",
                            repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName
                        },
                        ShouldShowAlert = false
                    }
                    : (IWebService)new GetThumbnailWS()
                    {
                        RequestData = new GetThumbnailRequest()
                        {
                            EntryID = this.Entity.EntryID,
                            PageNumber = 1,
                            Width = 250,
                            Height = 250,
                            RepositoryName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName
                        },
                        ShouldShowAlert = false
                    };
                // PageId 0 is set after the web service is attached, for the cache entry of this
                // thumbnail.
                cacheReq.PageId = 0;
                return cacheReq;
            }
        }

        public bool IsFolder
        {
            get
            {
                return this.Entity.IsFolder;
            }
        }

        /// <summary>
        /// Local star flag. Setting it notifies bindings on the main thread, but does not contact
        /// the server by itself.
        /// </summary>
        public bool IsStarred
        {
            get
            {
                return this._isStarred;
            }
            set
            {
                this._isStarred = value;
                MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
                {
                    this.OnPropertyChanged("IsStarred", true);
                });
            }
        }

        private bool _isStarred = false;

        public bool ShouldShowStarred
        {
            get
            {
                // Stars are hidden for offline entries even when the addon supports them.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasStarredFeature && !this.Entity.IsOffline;
            }
        }

        /// <summary>
        /// A new command is created on every read. Running it starts the star or unstar operation
        /// for this entry and flips IsStarred right away, without waiting for that operation's
        /// result.
        /// </summary>
        public ICommand ToggleIsStarredCommand
        {
            get
            {
                return new MvvmCross.Commands.MvxCommand(() =>
                {
                    if (!this.IsStarred)
                    {
                        Operation.StarEntriesOperation.StarEntries(new Entry[] { this});                        
                    }
                    else
                    {
                        Operation.UnstarEntriesOperation.UnstarEntries(new Entry[] {this });
                    }
                    this.IsStarred = !this.IsStarred;
                });
            }
        }

        /// <summary>
        /// Display names used in lists: entries show only their name, and the second and third
        /// lines are always null.
        /// </summary>
        public String FirstName
        {
            get { return this.Entity.Name; }
        }

        public String SecondName
        {
            get { return null; }
        }

        public String ThirdName
        {
            get { return null; }
        }

        /// <summary>
        /// Always true for this type.
        /// </summary>
        public bool IsEntry
        {
            get { return true; }
        }
    }
}
