/*
 * Loads and presents the general properties of one entry. MvvmCross calls Prepare first to store
 * the request, then Initialize runs OldInit with it. OldInit takes the document, entry and
 * metadata from the document manager's cache when the entry ID is there. Otherwise it fetches the
 * entry, online or offline, and builds new metadata. Whenever properties are available,
 * SyncProperties rebuilds the label-to-value dictionary and raises notifications for the bound
 * values. Those properties may arrive at load, on a full metadata refresh, or after the ancestors
 * request succeeds. Dispose removes the refresh handler added during loading.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Navigation;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
	public class PropertyViewModelRequestParameter: ContentViewModelParameter {
		public int EntryId { get; set; }
		public string RepositoryId { get; set; }
		public bool OfflineMode { get; set; }
	}
	
    public class PropertyViewModel : ContentViewModel, MvvmCross.ViewModels.IMvxViewModel<PropertyViewModelRequestParameter>
	{
		private Obnevio.Mobile.Core.Model.BusinessLayer.Entry _entry;
        private Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata _metadata;
		private Obnevio.Mobile.Core.Model.BusinessLayer.Document.Document _document;
		public Obnevio.Mobile.Core.Model.BusinessLayer.Entry Entry {
			get{ return _entry; }
		}
		
		/// <summary>
		/// Falls back to 0 while no entry is loaded, and the ancestors request then sends 0.
		/// </summary>
		public int EntryId {
			get {
				if (_entry != null) {
					return _entry.Entity.EntryID;
				}
				return 0;
			}
		}
		public string EntryName {
			get {
				if (_entry == null) {
					return "";
				}
				return _entry.Entity.Name;
			}
		}
		public bool Initialized {get;set;}
		/// <summary>
		/// Stays true until metadata with properties has been loaded, whether at initialization or
		/// on a later full refresh.
		/// </summary>
		public bool IsLoading {
			get { return !Initialized; }
		}
		public string Title {
			get { return Strings.UI_PROPERTIES; }
		}
		public string GeneralInformationString {
			get { return Strings.UI_GENERAL_INFORMATION; }
		}
		public Dictionary<string, string> GeneralProperties {get;set;}
		public string GeoTaggingString {
			get { return Strings.UI_GEO_TAGGING; }
		}
		public string GeoLocation {
			// Reads straight from the loaded metadata; its change notification is raised only by
			// SyncProperties.
			get { return _metadata.Properties.GeoLocation; }
		}
		public bool ShouldShowGeoLocation {
			get {
				// True when both the addon and the server support geolocation, or when a geo field
				// ID above zero is configured.
				return (MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation && MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation)
					|| MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().GeoFieldId > 0;
			}
		}
		public bool IsGeoLocationValid {
			// A blank value and the localized not-available text both count as invalid.
			get { return !string.IsNullOrWhiteSpace(GeoLocation) && GeoLocation != Strings.UI_GEO_NA; }
		}
		public string OpenInMapString {
			get { return Strings.UI_OPEN_IN_MAP; }
		}

		/// <summary>
		/// Resolved once, when the view model is constructed.
		/// </summary>
		private readonly IDateTimeUtil _dateTimeUtil = MvvmCross.Mvx.IoCProvider.Resolve<IDateTimeUtil>();
		public PropertyViewModel(IMvxNavigationService navigationService = null) : base(navigationService){
		}
		PropertyViewModelRequestParameter _param;
		/// <summary>
		/// Only stores the request; all loading happens later in Initialize, which reads this
		/// stored value.
		/// </summary>
		public void Prepare(PropertyViewModelRequestParameter param)
		{
			this._param = param;
		}

		public override async System.Threading.Tasks.Task Initialize()
		{
			await base.Initialize();
			
			OldInit(_param);
		}
		public void OldInit (PropertyViewModelRequestParameter param)
		{
			// A cache hit leaves _document set, so SyncProperties later takes the page count from
			// the document instead of the metadata.
			var cacheDict = MvvmCross.Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache;
			if (cacheDict.ContainsKey(param.EntryId))
			{
				_document = cacheDict[param.EntryId];
				_entry = _document.Entry;
				_metadata = cacheDict[param.EntryId].Metadata;
			}
			else{
				// Offline mode looks the entry up by repository ID and entry ID; online mode uses
				// the entry ID alone.
				_entry = param.OfflineMode ? MvvmCross.Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntry(param.RepositoryId,param.EntryId) : MvvmCross.Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(param.EntryId, null);
				MetadataFlags flags = MetadataFlags.FETCH_PROPERTIES;
				
				// Fields are requested on top of properties unless the addon and the server both
				// report geolocation support.
				if (!MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportGeoLocation || !MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportGeoLocation) {
					flags = flags | MetadataFlags.FETCH_FIELDS;
				}
				
				_metadata = new Obnevio.Mobile.Core.Model.BusinessLayer.Metadata.Metadata(_entry, flags);
			}
			// Cached metadata can be null, and in that case nothing is subscribed and Initialized
			// keeps its current value.
			if (_metadata == null)
				return;
			
			// Set before the error check, so rule errors are suppressed for the rest of this
			// view's use of the metadata.
			_metadata.HideRulesError = true;
			
			
			if (_metadata.HasError)
			{
				// An error shows a dialog and navigates back once it is dismissed; the refresh
				// handler is not attached in this case.
				ShowError(_metadata.Error,result=> this.Back());
				return;
			}
			
			
			
			// Subscribed before checking for properties, so a later full refresh can finish
			// loading when properties are not ready yet.
			_metadata.Refreshed += MetadataRefreshed;
			
			GeneralProperties = new Dictionary<string,string>();
			
			// When properties are still null, GeneralProperties stays empty and MetadataRefreshed
			// completes the load later.
			Initialized = _metadata.Properties!=null;
			if (Initialized) {
				SyncProperties();
			}
			
			GetEntryAncestors();
		}
	
		public void GetEntryAncestors () {
			// Skipped unless the addon allows it; a successful response just rebuilds the property
			// list if properties are already loaded.
			if (!MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanGetEntryAncestors)
				return;
			GetEntryAncestorsWS wsGetEntryAncestors = new GetEntryAncestorsWS();

			wsGetEntryAncestors.RequestData = new GetEntryAncestorsRequest(){ entryID = this.EntryId};
			wsGetEntryAncestors.AddResponseCallback (new ResponseCallBack<GetEntryAncestorsResponse> (result => {
				if (!result.HasError) {
					if (Initialized) {
						SyncProperties();
					}
				}
			}));

			wsGetEntryAncestors.Send();
		}
		
		public override void Dispose()
		{
			// _metadata stays null only when OldInit returned before obtaining it, and in that
			// case no handler was ever attached.
			if (_metadata != null)
				_metadata.Refreshed -= MetadataRefreshed;
			base.Dispose();
		}
		
		void MetadataRefreshed (object sender, EventArgs e)
		{
			if (_metadata.HasError)
			{
				ShowError(_metadata.Error, result=>this.Back());
				return;
			}
			
			// Only an update of type All changes the loading state; other update types and plain
			// EventArgs pass only through the error check.
			if (e is MetadataUpdateEventArgs && ((MetadataUpdateEventArgs)e).UpdateType == MetadataUpdateEventArgs.MetadataUpdateType.All)
			{
				Initialized = _metadata.Properties!=null;
				// Raised by hand because Initialized and IsLoading do not notify on their own.
				RaisePropertyChanged(()=>Initialized);
				RaisePropertyChanged(()=>IsLoading);
				if (Initialized) {
					SyncProperties();
				}
			}
		}
		
		string FormatUser (string name) {
			// In demo mode every '|' in the name is replaced with '@'.
			if (MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode) {
				return name.Replace('|','@');
			}
			return name;
		}

		void SyncProperties()
		{
			// A fresh dictionary is built and assigned whole, so bindings see a new instance on
			// each sync instead of edits in place.
			var propertyList = new Dictionary<string, string>();
			propertyList.Clear();
            if (_document != null || _metadata != null)
            {
				propertyList.Add(Strings.UI_LOCATION_PROMPT , Entry.FullPath);
				var props = _metadata.Properties;
                if (!string.IsNullOrEmpty(props.CreationDate)) {
					propertyList.Add(Strings.UI_PROPERTY_CREATED, _dateTimeUtil.FormatDateTimeWithTimeZone(props.CreationDate));
                }
				if (!string.IsNullOrEmpty(props.LastModified))
					propertyList.Add(Strings.UI_PROPERTY_LASTMODIFIED, _dateTimeUtil.FormatDateTimeWithTimeZone(props.LastModified));
				if (!string.IsNullOrWhiteSpace(props.CreatedBy))
					propertyList.Add(Strings.UI_PROPERTY_CREATED_BY, FormatUser(props.CreatedBy));
				if (!string.IsNullOrWhiteSpace(props.Owner))
					propertyList.Add(Strings.UI_PROPERTY_OWNER, FormatUser(props.Owner));
				propertyList.Add(Strings.UI_PROPERTY_ID ,EntryId.ToString());
                // The cached document's page count wins; without a document, the metadata's count
                // is shown only when it has a value.
                if (_document != null)
                {
					propertyList.Add(Strings.UI_PROPERTY_NUMBER_PAGES, _document.NumPages.ToString());
				} else if (props.PageCount.HasValue) {
					propertyList.Add(Strings.UI_PROPERTY_NUMBER_PAGES, props.PageCount.ToString());
				}
				if (props.IsIndexed.HasValue)
					propertyList.Add(Strings.UI_PROPERTY_INDEXED, props.IsIndexed.Value ? Strings.UI_YES : Strings.UI_NO);

                // The entry's own volume name wins. Otherwise, a volume ID above zero, with
                // volumes not disabled, shows the metadata's volume name and writes the ID and
                // name back to the stored entry.
                if (!string.IsNullOrWhiteSpace(Entry.Entity.VolumeName))
                {
					propertyList.Add(Strings.UI_PROPERTY_VOLUMN , Entry.Entity.VolumeName);
                }
                else if (props.VolumeID > 0 && !MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableVolume)
                {
					propertyList.Add(Strings.UI_PROPERTY_VOLUMN , props.VolumeName);
					MvvmCross.Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary(new Dictionary<string, object>(){{"ID", Entry.Entity.EntryID}, {"VolumeID", props.VolumeID}, {"VolumeName", props.VolumeName}}, null);
                }
            }
			GeneralProperties = propertyList;
			RaisePropertyChanged(()=>GeneralProperties);
			
			// The geolocation values depend on the freshly loaded metadata, so their bindings are
			// refreshed together with the list.
			RaisePropertyChanged(()=>ShouldShowGeoLocation);
			RaisePropertyChanged(()=>GeoLocation);
			RaisePropertyChanged(()=>IsGeoLocationValid);
		}
	}
}
