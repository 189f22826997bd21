/*
 * Loads, holds and saves the metadata of one repository entry: field values, template, properties,
 * tags, links, digital signatures and checkout details. Fetching goes through UpdateEntryMetadata,
 * which trims a flag set, sends a GetEntryMetadataWS request or reads the offline store, and hands
 * the result to GetEntryMetadataResponseReceived. That handler fills the members, registers the
 * instance in the shared metadata cache and raises Refreshed. Field, geolocation and template
 * edits set Changed, and the first switch of Changed to true asks the entry for a lock.
 * SaveEntryMetadataAsync sends the collected field, tag, link and property changes in one
 * UpdateMetadataWS request and clears Changed on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using System.Diagnostics;
using System.Globalization;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Plugin.Location;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    /// <summary>
    /// OnRefreshed comes from UpdatableObject and announces loads, field refreshes and geolocation
    /// edits to listeners; disposing only detaches the Fields handler.
    /// </summary>
    public class Metadata : UpdatableObject, IDisposable
    {
        /// <summary>
        /// Backing field for Entry; the Changed setter reads it directly and asks for a lock only
        /// when it is not null.
        /// </summary>
        private Entry _entry;
        /// <summary>
        /// Backing field for Changed; only its change from false to true requests the entry lock.
        /// </summary>
        private bool _changed;
        /// <summary>
        /// Copied into Fields.HideRulesError on each successful metadata response, so a new value
        /// takes effect on the next load.
        /// </summary>
        public bool HideRulesError;

        /// <summary>
        /// Entry version whose metadata is loaded; 0 means the current version, and any other value
        /// makes the response handler skip properties, version count, tags, signatures, checkout
        /// details and links.
        /// </summary>
        private int _versionNum;

        /// <summary>
        /// For an entry already on the server (EntryID above 0) the metadata is fetched at once and
        /// Fields is built by the response handler. Otherwise, including a null entry, an empty
        /// editable Fields is built here. These default flags also ask for checkout details, which
        /// UpdateEntryMetadata's own default leaves out.
        /// </summary>
        public Metadata(Entry entry, MetadataFlags flags
      = MetadataFlags.FETCH_FIELDS
      | MetadataFlags.FETCH_TAGS
      | MetadataFlags.FETCH_LINKS
      | MetadataFlags.FETCH_PROPERTIES
      | MetadataFlags.FETCH_DIGITALSIGNATURE
      | MetadataFlags.FETCH_CHECKOUTDETAIL)
        {
            // Fields is still null at this point, so the Entry setter only stores the entry; the
            // new-entry branch below sets Fields.Entry itself.
            this.Entry = entry;
            if (this.Entry != null && this.Entry.Entity != null &&
        this.Entry.Entity.EntryID > 0)
            {
                if (this.Entry.Entity.IsFolder)
                {
                    // Folders are not asked for signatures; UpdateEntryMetadata clears this bit
                    // again for folders and shortcuts.
                    flags &= ~MetadataFlags.FETCH_DIGITALSIGNATURE;
                }
                // For an online entry this returns before the response arrives, so Fields stays
                // null until the handler runs; offline entries are filled before the constructor
                // returns.
                this.UpdateEntryMetadata(flags);
                return;
            }
            //brand new entry. so initialize a Fields class
            this.Fields = new Fields();
            // save time, we know all fields will have an entry.
            this.Fields.Refreshed += Fields_Refreshed;
            this.Fields.Entry = this.Entry;
            // A new entry has no server permissions to check, so write access to fields,
            // write-once fields included, and CanEdit are granted outright.
            this.Fields.EntryRightsWriteFields = true;
            this.Fields.EntryRightsWriteFieldsOnce = true;
            CanEdit = true;
        }

        /// <summary>
        /// Copies another instance's field values into this one; Changed takes the result of
        /// Fields.Set, so a false result also clears a Changed flag that was already set.
        /// </summary>
        public void Set(Metadata target)
        {
            Changed = Fields.Set(target.Fields);
        }

        /// <summary>
        /// Same as the first constructor but for a given entry version, and its default flags leave
        /// out checkout details.
        /// </summary>
        public Metadata(Entry entry, int VersionNumber, MetadataFlags flags = MetadataFlags.FETCH_FIELDS
      | MetadataFlags.FETCH_TAGS
      | MetadataFlags.FETCH_LINKS
      | MetadataFlags.FETCH_PROPERTIES
      | MetadataFlags.FETCH_DIGITALSIGNATURE)
        {
            this.Entry = entry;
            if (this.Entry != null && this.Entry.Entity != null &&
        this.Entry.Entity.EntryID > 0)
            {
                if (this.Entry.Entity.IsFolder)
                {
                    flags &= ~MetadataFlags.FETCH_DIGITALSIGNATURE;
                }
                // Assigning VersionNum already starts a fetch with the setter's fixed flags; the
                // next line then fetches again with this constructor's flags, so an existing entry
                // gets two requests.
                VersionNum = VersionNumber;
                this.UpdateEntryMetadata(flags);
                return;
            }
            //brand new entry. so initialize a Fields class
            this.Fields = new Fields();
            // save time, we know all fields will have an entry.
            this.Fields.Refreshed += Fields_Refreshed;
            this.Fields.Entry = this.Entry;
            this.Fields.EntryRightsWriteFields = true;
            this.Fields.EntryRightsWriteFieldsOnce = true;
            CanEdit = true;
        }


        /// <summary>
        /// Setting the entry also points an existing Fields at it, so both refer to the same entry.
        /// </summary>
        public Entry Entry
        {
            get
            {
                return _entry;
            }

            set
            {
                _entry = value;
                if (this.Fields != null)
                {
                    this.Fields.Entry = value;
                }
            }
        }

        /// <summary>
        /// The Entry's metadata was changed by the user
        /// </summary>
        public bool Changed
        {
            get { return _changed; }
            set
            {
                // The lock is requested only when the flag goes from false to true with an entry
                // present, so repeated edits ask once; setting false just clears the flag.
                if (!_changed && value && _entry != null)
                {
                    // When the lock fails the user is told the entry is locked and the metadata is
                    // fetched again, and that fetch's handler sets Changed back to false.
                    Entry.LockEntry((success) =>
                    {
                        if (!success)
                        {
                            Mvx.IoCProvider.Resolve<IErrorReporter>()
                                .ReportError(Strings.MSG_ENTRY_LOCKED);
                            MetadataFlags flags
                                = MetadataFlags.FETCH_FIELDS
                                  | MetadataFlags.FETCH_TAGS
                                  | MetadataFlags.FETCH_LINKS
                                  | MetadataFlags.FETCH_PROPERTIES
                                  | MetadataFlags.FETCH_DIGITALSIGNATURE;
                            UpdateEntryMetadata(flags);
                        }
                    }, false);

                }
                // Set after the lock request has been issued; if the lock callback runs later, its
                // reload resets this flag.
                _changed = value;
            }
        }

        /// <summary>
        /// True for new entries; for fetched entries it is worked out again on every successful
        /// response from offline state, permissions, read-only mode and checkout ownership.
        /// </summary>
        public bool CanEdit { get; set; }

        public Fields Fields { get; set; }

        public PropertyInfo Properties { get; set; }

        public List<TagInfo> Tags { get; set; }

        public List<EntryLinkInfo> Links { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata"/> contains an error error.
        /// </summary>
        /// <value><c>true</c> if has error; otherwise, <c>false</c>.</value>
        public bool HasError { get; private set; }

        /// <summary>
        ///     Gets the error.
        /// </summary>
        /// <value>The error.</value>
        public Error Error { get; private set; }

        /// <summary>
        /// Sent as tagChanges by SaveEntryMetadataAsync; nothing in this class assigns it, and
        /// LinksChange below is handled the same way.
        /// </summary>
        public List<UpdateMetadataRequest.MetadataChanges.TagChange> TagsChange { get; set; }

        public List<UpdateMetadataRequest.MetadataChanges.LinkChangeInfo> LinksChange { get; set; }

        /// <summary>
        /// Representing the current entry version number associated with retrieved metadata.
        /// </summary>
        /// <value>Entry Version Number.</value>
        public int VersionNum
        {
            get { return _versionNum; }
            // Every assignment, even of the same value, starts a full refetch. Its flags leave out
            // checkout details, so CheckOutInfo keeps whatever an earlier load set.
            set
            {
                _versionNum = value;
                MetadataFlags flags
                    = MetadataFlags.FETCH_FIELDS
                      | MetadataFlags.FETCH_TAGS
                      | MetadataFlags.FETCH_LINKS
                      | MetadataFlags.FETCH_PROPERTIES
                      | MetadataFlags.FETCH_DIGITALSIGNATURE;
                UpdateEntryMetadata(flags);
            }
        }

        /// <summary>
        /// Gets or sets the required versions count.
        /// </summary>
        /// <value>The required versions count.</value>
        public int VersionsCount { get; set; }

        /// <summary>
        /// Rebuilt only when signatures were requested and the current version is loaded; it is an
        /// empty list when the server returns none.
        /// </summary>
        public List<DigitalSignature> Signatures { get; set; }

        /// <summary>
        /// Assigned only when checkout details were requested, the current version is loaded, the
        /// server returns them and the entry is checked out; otherwise it keeps its earlier value.
        /// </summary>
        public CheckOutDetailInfo CheckOutInfo { get; set; }

        /// <summary>
        /// Updates the fields of the entry and template values.
        /// </summary>
        public void UpdateEntryMetadata(
            MetadataFlags flags
                  = MetadataFlags.FETCH_FIELDS
                  | MetadataFlags.FETCH_TAGS
                  | MetadataFlags.FETCH_LINKS
                  | MetadataFlags.FETCH_PROPERTIES
                  | MetadataFlags.FETCH_DIGITALSIGNATURE)
        {
            // With no entry there is nothing to fetch, and no Refreshed event is raised.
            if (this.Entry == null)
            {
                return;
            }
            // Folders and shortcuts are not asked for signatures, even when the caller's flags
            // include them.
            if (Entry.Entity.IsFolder || Entry.Entity.IsShortcut)
            {
                flags &= ~MetadataFlags.FETCH_DIGITALSIGNATURE;
            }

            // When IsWSVersion1030AndUp is false, versions and links are removed from the request
            // whatever the caller asked for.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
            {
                flags &= ~MetadataFlags.FETCH_VERSIONS;
                flags &= ~MetadataFlags.FETCH_LINKS;
            }

            // Versions apply only to versioned entries.
            if (!Entry.Entity.IsVersioned)
            {
                flags &= ~MetadataFlags.FETCH_VERSIONS;
            }

            GetEntryMetadataWS service = new GetEntryMetadataWS();
            // A versioned entry on a server that passes the version check gets versions requested
            // and VersionNum sent. For example, VersionNum 3 sends version 3, while the other
            // branch sends no version. Alerts are turned off in both branches, so failures show up
            // through HasError and Error instead.
            if (Entry.Entity.IsVersioned && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
            {
                flags |= MetadataFlags.FETCH_VERSIONS;
                service = new GetEntryMetadataWS
                {
                    RequestData = new GetEntryMetadataRequest
                    {
                        entryID = Entry.Entity.EntryID,
                        flags = (int)flags,
                        verbose = true,
                        version = VersionNum
                    },
                    ShouldShowAlert = false
                };
            }
            else
            {
                service = new GetEntryMetadataWS
                {
                    RequestData = new GetEntryMetadataRequest
                    {
                        entryID = Entry.Entity.EntryID,
                        flags = (int)flags,
                        verbose = true
                    },
                    ShouldShowAlert = false
                };
            }

            // Offline entries take the stored metadata and run the handler at once with the same
            // service object, so the handler reads the same request flags on both paths.
            if (Entry.Entity.IsOffline)
            {
                service.ResponseData = Mvx.IoCProvider.Resolve<IOfflineManager>().GetMetadata(Entry);
                this.GetEntryMetadataResponseReceived(service);
            }
            else
            {
                // Online, the handler runs when the server answers, after this method has
                // returned.
                service.AddResponseCallback(GetEntryMetadataResponseReceived);
                service.Send();
            }
        }

        /// <summary>
        /// Saves the entry metadata asynchronously.
        /// </summary>
        /// <param name="doneAction">Done action.</param>
        /// <param name="failAction">Fail action.</param>
        /// <param name="silent">whether to show progress dialog and server exception</param>
        public async void SaveEntryMetadataAsync(Action doneAction, Action<Error> failAction = null, bool silent = false)
        {
            //submit the modified properties to the entry
            if (this.Entry == null
                || this.Entry.Entity.IsOffline)
            {
                // A missing or offline entry returns without calling either doneAction or
                // failAction.
                return;
            }
            else if (this.Fields.IsChangingTemplate)
            {
                //this will be called when changeTemplateResponseReceived is called already
                Fields.ChangeTemplateSuccessAction = () => this.SaveEntryMetadataAsync(doneAction, failAction, silent);
                // While a template change is in progress the save is put off: on success this
                // method runs again with the same arguments, and on failure failAction gets a null
                // error.
                Fields.ChangeTemplateFailAction = () =>
               {
                   if (failAction != null)
                   {
                       failAction(null);
                   }
               };
                return;
            }
            // Stays empty when silent, which tells the response callback that there is no dialog
            // to close.
            string progressDialogToken = "";
            if (!silent)
            {
                progressDialogToken = Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<MessageDialogResult>(new ProgressDialogViewModel(), null);
            }

            // The geolocation token is looked up only when some field value holds its placeholder
            // in the %(token) form.
            if (Fields.FieldValuesContain("%(" + FieldTokenType.GeoLocation.GetToken() + ")"))
            {
                IMvxLocationWatcher locationWatcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();
                if (locationWatcher.Started)
                {
                    // Watchers that support it are awaited for a current fix, and others give
                    // their last known location. The method is async void, so callers get control
                    // back before this await finishes and learn the outcome only through the
                    // callbacks.
                    var currLocation = locationWatcher is IAsyncLocationWatcher
                      ? await ((IAsyncLocationWatcher)locationWatcher).GetCurrentLocationAsync() : locationWatcher.CurrentLocation;
                    if (currLocation != null)
                    {
                        // Latitude comes first, and the invariant culture keeps the decimal point
                        // a dot; latitude 47.5 and longitude -122.3 give "47.5,-122.3".
                        string location = String.Format(CultureInfo.InvariantCulture, "{0},{1}", currLocation.Coordinates.Latitude, currLocation.Coordinates.Longitude);
                        Fields.AdditionalTokens[FieldTokenType.GeoLocation.GetToken()] = location;
                    }
                }

                // Also true when an earlier save already filled the token, in which case that
                // older value is sent. Otherwise the error is reported but the save still goes
                // ahead without the token.
                if (!Fields.AdditionalTokens.ContainsKey(FieldTokenType.GeoLocation.GetToken()))
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_ERROR_TOKEN_GEOLOCATION_GET);
                }
            }

            // removeTemplate is set when there is no template or its ID is 0, and templateID falls
            // back to 0 for a missing or negative ID. ID 7 sends false and 7, ID 0 sends true and
            // 0, and ID -1 sends false and 0.
            var service = new UpdateMetadataWS
            {
                RequestData = new UpdateMetadataRequest
                {
                    entryID = Entry.Entity.EntryID,
                    autoUnlock = false,
                    metadataChanges = new UpdateMetadataRequest.MetadataChanges
                    {
                        fieldChanges = Fields.FieldChanges,
                        tagChanges = TagsChange,
                        removeTemplate = Fields.TemplateFields == null || Fields.TemplateFields.ID == 0,
                        templateID = Fields.TemplateFields == null || Fields.TemplateFields.ID < 0 ? 0 : Fields.TemplateFields.ID,
                        additionalTokens = Fields.AdditionalTokens,
                        linkChanges = LinksChange,
                        propertyChanges = this.Properties?.Changes
                    }
                },
                ShouldShowAlert = !silent
            };

            service.AddResponseCallback(response =>
            {
                // The progress dialog is closed first, whether the save succeeded or failed.
                if (!string.IsNullOrWhiteSpace(progressDialogToken))
                {
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().CloseDialog(progressDialogToken);
                }
                if (!response.HasError)
                {
                    if (this.Fields.TemplateChanged)
                    {
                        // An ID of 0 or below counts as removal and clears the entry's template
                        // info; otherwise the entry takes the new template's ID, name and color.
                        if (this.Fields.TemplateFields == null || this.Fields.TemplateFields.ID <= 0)
                        {
                            //removed
                            this.Entry.UpdateTemplateInfo(0, "", 0);
                        }
                        else
                        {
                            //modified or added
                            this.Entry.UpdateTemplateInfo(this.Fields.TemplateFields.ID,
                                this.Fields.TemplateFields.Name,
                                this.Fields.TemplateFields.Color);
                        }
                    }
                    // Cleared before doneAction runs, so the callback already sees the metadata as
                    // saved.
                    this.Changed = false;
                    if (doneAction != null)
                    {
                        doneAction();
                    }
                }
                else
                {
                    // On failure Changed stays true, so the edits remain marked for a later save.
                    if (failAction != null)
                    {
                        failAction(response.Error);
                    }
                }
            });
            service.Send();
        }

        /// <summary>
        /// Response when GetEntryMetadataWS is completed.
        /// Update the fields and template values of the entry.
        /// </summary>
        /// <param name="response">Response.</param>
        private void GetEntryMetadataResponseReceived(IWebService<GetEntryMetadataResponse> response)
        {
            // An error response skips every update but still reaches the cache, error and
            // Refreshed steps at the end.
            if (!response.HasError)
            {
                // Fields is created here, on the first response, for entries loaded from the
                // server, and the refresh handler is attached once.
                if (this.Fields == null)
                {
                    this.Fields = new Fields();
                    // save time, we know all fields will have an entry.
                    this.Fields.Refreshed += Fields_Refreshed;
                }
                this.Fields.Entry = this.Entry;
                this.Fields.HideRulesError = HideRulesError;
                // Editing needs all of these: an online entry, a response, write permission (from
                // the entry's permission string when it has one, else the server's CanEdit), a
                // user not in read-only mode, and ownership if the entry is checked out. A
                // checked-out entry owned by someone else is read-only even with write permission.
                CanEdit = !this.Entry.Entity.IsOffline &&
                     response.ResponseData != null &&
                     (this.Entry.HasPermissionString ?
                      this.Entry.CanWriteMetadata : response.ResponseData.CanEdit) &&
                     !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly
                     && (_entry.Entity.IsCheckedOut ? _entry.Entity.IsOwner : true);
                if (response.ResponseData != null)
                {
                    // The flags are read back from the request so only the parts that were asked
                    // for are overwritten; the cast works because the service object itself is
                    // passed in as the response.
                    var flags = ((GetEntryMetadataWS)response).RequestData.flags;
                    if ((flags & (int)MetadataFlags.FETCH_FIELDS) != 0)
                    {
                        this.Fields.UpdateFields(response.ResponseData.Fields);
                    }

                    if ((flags & (int)MetadataFlags.FETCH_PROPERTIES) != 0 &&
                      _versionNum == 0)
                    {

                        // A null Properties from the server keeps the previous value, or falls
                        // back to an empty object. Properties is only assigned when
                        // FETCH_PROPERTIES was requested and no past version is loaded; otherwise
                        // it may still be null, and the geolocation code below is then skipped.
                        Properties = response.ResponseData.Properties ?? this.Properties ?? new PropertyInfo();
                    }

                    // Geolocation display text is worked out only for online entries whose
                    // properties are loaded.
                    if (!Entry.Entity.IsOffline && Properties != null)
                    {
                        //if sql, geolocation is not supported.
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation
                       && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation)
                        {
                            // Y is written before X, matching SetGeoLocation, which puts a tuple's
                            // first item into Y; with X -122.3 and Y 47.5 this gives
                            // "47.5,-122.3".
                            if (Properties.GeometryObject is Point2D && !(Properties.GeometryObject as Point2D).IsEmpty)
                            {
                                Point2D point2D = Properties.GeometryObject as Point2D;
                                Properties.GeoPoint = string.Format(CultureInfo.InvariantCulture, "{0},{1}", point2D.P.Y, point2D.P.X);
                            }

                            if (Properties.GeometryObject is Point2D && !(Properties.GeometryObject as Point2D).IsEmpty)
                            {
                                Point2D point2D = Properties.GeometryObject as Point2D;
                                Properties.GeoLocation = string.Format(CultureInfo.InvariantCulture, "{0},{1}", point2D.P.Y, point2D.P.X);
                            }
                            else if (!string.IsNullOrWhiteSpace(Properties.GeometryText))
                            {
                                Properties.GeoLocation = Properties.GeometryText;
                            }
                            else if (string.IsNullOrWhiteSpace(Properties.GeoLocation))
                            {
                                Properties.GeoLocation = Strings.UI_GEO_NA;
                            }
                        }
                        else
                        {
                            // Without add-on and server support, the location comes from the
                            // configured geo field and uses only that field's first value; a field
                            // id of 0 or below leaves the properties as they are.
                            int fieldId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoFieldId;
                            if (fieldId > 0)
                            {
                                if (Fields.ContainsField(fieldId))
                                {
                                    Properties.GeoLocation = Fields.GetFieldValue(fieldId)[0];
                                    Properties.GeoPoint = Fields.GetFieldValue(fieldId)[0];
                                }
                                if (string.IsNullOrWhiteSpace(Properties.GeoLocation))
                                {
                                    Properties.GeoLocation = Strings.UI_GEO_NA;
                                }
                            }
                        }

                        // Skipped for past versions so the entry's last date stays that of the
                        // current version; DateTime.Parse uses the current culture, and a value it
                        // cannot parse is only logged.
                        if (Properties.LastModified != null && _versionNum == 0)
                        {
                            try
                            {
                                Entry.UpdateLastDate(DateTime.Parse(Properties.LastModified));
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine(ex);
                            }
                        }
                    }
                    if (this.Entry.Entity.IsVersioned &&
                      _versionNum == 0)
                    {
                        // A count the server leaves out becomes 0.
                        this.VersionsCount = response.ResponseData.Versions.GetValueOrDefault();
                    }

                    if ((flags & (int)MetadataFlags.FETCH_TAGS) != 0
                      && _versionNum == 0)
                    {
                        // A null tag list becomes an empty list, so readers of Tags need no null
                        // check.
                        if (response.ResponseData.Tags == null)
                            Tags = new List<TagInfo>();
                        else
                            Tags = response.ResponseData.Tags;
                    }

                    if ((flags & (int)MetadataFlags.FETCH_DIGITALSIGNATURE) != 0
                      && _versionNum == 0)
                    {
                        // Signatures are rebuilt from scratch on each load, and each one is tied
                        // to this entry's ID.
                        this.Signatures = new List<DigitalSignature>();
                        if (response.ResponseData.DigitalSignatures != null &&
                          response.ResponseData.DigitalSignatures.Signatures != null
                          && response.ResponseData.DigitalSignatures.Signatures.Length > 0)
                        {
                            this.Signatures = new List<DigitalSignature>();
                            foreach (var metadataSignature in response.ResponseData.DigitalSignatures.Signatures)
                            {
                                var signature = new DigitalSignature(
                                    metadataSignature,
                                    this.Entry.Entity.EntryID
                                );
                                this.Signatures.Add(signature);
                            }
                        }
                    }

                    if ((flags & (int)MetadataFlags.FETCH_CHECKOUTDETAIL) != 0
                        && _versionNum == 0)
                    {
                        if (response.ResponseData.CheckoutDetails != null && Entry.Entity.IsCheckedOut)
                        {
                            CheckOutInfo = response.ResponseData.CheckoutDetails;
                        }
                    }
                    if ((flags & (int)MetadataFlags.FETCH_LINKS) != 0
                      && _versionNum == 0)
                    {
                        // Only the IDs of the linked entries are collected, and the GetEntryInfoWS
                        // request for them is sent with no response callback attached in this
                        // method.
                        if (response.ResponseData.Links != null &&
                          response.ResponseData.Links.Count > 0)
                        {
                            Links = response.ResponseData.Links;
                            List<int> ids = new List<int>();
                            foreach (var eLinkInfo in Links)
                            {
                                ids.Add(eLinkInfo.OtherEntryId);
                            }
                            GetEntryInfoWS gets = new GetEntryInfoWS
                            {
                                RequestData = new GetEntryInfoRequest
                                {
                                    entryIds = new List<int>(ids)
                                },
                                ShouldShowAlert = false
                            };
                            gets.Send();
                        }
                        else
                        {
                            // When the server returns no links, Links becomes an empty list.
                            this.Links = new List<EntryLinkInfo>();
                        }
                    }

                }
            }


            // Adds this instance to the shared cache under its entry ID only when no instance is
            // there yet, and does so even for an error response; an instance already cached is not
            // replaced.
            if (!Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(this.Entry.Entity.EntryID))
            {
                Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.TryAdd(this.Entry.Entity.EntryID, this);
            }
            // The error state reflects only the latest response.
            HasError = response.HasError;
            Error = response.Error;
            // A fresh load overwrites local edits, so the flag is cleared; this never requests a
            // lock, because the setter locks only on a change to true.
            Changed = false;
            // Listeners get one All notification per load, whether or not it succeeded.
            OnRefreshed(new MetadataUpdateEventArgs()
            {
                UpdateType = MetadataUpdateEventArgs.MetadataUpdateType.All
            });

        }

        /// <summary>
        /// Response when Fields is refreshed.
        /// Set metadata changed if needed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Args.</param>
        private void Fields_Refreshed(object sender, EventArgs e)
        {
            // A template change counts as a user edit and may request the entry lock through
            // Changed; other field refreshes are only passed on.
            if (this.Fields != null && Fields.TemplateChanged)
            {
                Changed = true;
            }
            OnRefreshed(e);
        }

        public bool AddIndependentField(int fieldId)
        {
            // Returns Fields' result and marks the metadata changed only when the field was
            // actually added; RemoveIndependentField below works the same way for removal.
            if (Fields.AddIndependentField(fieldId))
            {
                Changed = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool RemoveIndependentField(int fieldId)
        {
            if (Fields.RemoveIndependentField(fieldId))
            {
                Changed = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        public async Task SetFieldValueAsync(int fieldId, int index, string value, int? rowNumber = null, bool isRemoved = false, bool ifInitialize = false)
        {
            // Does nothing while Fields is null, as it is before the first response for a fetched
            // entry. With ifInitialize true the value is written without setting Changed, so
            // filling values in at load time requests no lock.
            if (this.Fields != null)
            {
                await Fields.SetFieldValueAsync(fieldId, index, value, rowNumber, isRemoved);
                if (!ifInitialize)
                {
                    Changed = true;
                }
            }
        }

        public void SetGeoLocation(Tuple<double, double> point, string text)
        {
            // Runs only when both add-on and server support geolocation; otherwise nothing happens
            // and Changed is left as it was.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation
                 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation)
            {
                Changed = true;
                if (Properties == null)
                {
                    Properties = new PropertyInfo();
                }
                if (point != null)
                {
                    // The tuple's first item becomes Y and its second X, so (47.5, -122.3) gives Y
                    // 47.5 and X -122.3; a null point clears the geometry, and the text is still
                    // stored.
                    Properties.SetGeometry(new Point2D(new GeoPoint() { X = point.Item2, Y = point.Item1 }));
                }
                else
                {
                    Properties.SetGeometry(null);
                }
                Properties.SetGeometryText(text);
                OnRefreshed();
            }
        }

        public void ResetGeoLocation()
        {
            // Gated on GeoLocationFeatureEnabled rather than on the two support checks that
            // SetGeoLocation uses.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoLocationFeatureEnabled)
            {
                Properties.ResetGeometry();
            }
        }
        public async Task SetGeoFieldValuesAsync(IList<Tuple<double, double>> values)
        {
            // Writes the pairs into the configured geo field, one value index per pair, in order,
            // and each write marks the metadata changed; a field id of 0 or below writes nothing.
            int geoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoFieldId;
            if (geoId <= 0)
            {
                return;
            }
            for (int i = 0; i < values.Count(); ++i)
            {
                // A comma and a space separate the two items here, unlike the token format; [(1.5,
                // 2.5), null] writes "1.5, 2.5" at index 0 and an empty string at index 1.
                string val = values[i] == null ? ""
                  : String.Format(CultureInfo.InvariantCulture, "{0}, {1}", values[i].Item1, values[i].Item2);
                await SetFieldValueAsync(geoId, i, val);
            }
        }

        public void Dispose()
        {
            if (this.Fields != null)
            {
                // Detaching the handler removes the reference from Fields back to this instance;
                // nothing else is released.
                this.Fields.Refreshed -= Fields_Refreshed;
            }
        }
    }
}
