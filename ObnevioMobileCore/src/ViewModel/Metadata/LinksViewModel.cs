using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
	/// <summary>
	/// parameters to be passed in LinksViewModel constructor
	/// </summary>
	public class LinksViewModelRequestParameter : ContentViewModelParameter
	{
		/// <summary>
		/// Name of the repository
		/// </summary>
		public string repository { get; set; }
		/// <summary>
		/// Id of the entry
		/// </summary>
		public int EntryId { get; set; }
		/// <summary>
		/// Whether to load page info
		/// </summary>
		public bool loadPageInfo { get; set; }
	}

	/// <summary>
	/// Links between an entry and other entries.
	/// 
	/// Consists of a single scrollable list.
	/// 
	/// </summary>
	public class LinksViewModel : ContentViewModel, IMvxViewModel<LinksViewModelRequestParameter>
	{
		/// <summary>
		/// private request parameter
		/// </summary>
		private LinksViewModelRequestParameter _linksViewModelRequestParameter;
		/// <summary>
		/// whether is empty
		/// </summary>
		private bool _isEmpty;
		/// <summary>
		/// entry id
		/// </summary>
		int _entryId;
		/// <summary>
		/// metadata of the entry
		/// </summary>
		private Model.BusinessLayer.Metadata.Metadata _metadata;
		public int EntryId
		{
			get
			{
				return _entryId;
			}
			set
			{
				_entryId = value;
				RaisePropertyChanged(() => EntryId);
				// The entry property is derived from _entryId, so bindings to it must be told to
				// re-read whenever the id changes.
				RaisePropertyChanged(() => entry);
			}
		}
		/// <summary>
		/// property for the request entry
		/// </summary>
		public Model.BusinessLayer.Entry entry
		{
			// Resolves the entry from the manager on every read rather than caching it, so it
			// always reflects the current EntryId; IsReadonly and the Relation lookups depend on
			// this getter.
			get { return Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_entryId, null); }
		}
		/// <summary>
		/// property for whether is empty
		/// </summary>
		public bool IsEmpty
		{
			get { return _isEmpty; }
			set { _isEmpty = value; RaisePropertyChanged(() => IsEmpty); }
		}
		/// <summary>
		/// Dispose
		/// </summary>
		public override void Dispose()
		{
			if (_metadata != null)
				_metadata.Refreshed -= MetadataRefreshed;
			base.Dispose();
		}

		/// <summary>
		/// whether has been initialized
		/// </summary>
		public bool Initialized { get; set; }

		/// <summary>
		/// whether is loading
		/// </summary>
		public bool IsLoading { get; set; }

		/// <summary>
		/// Whether to show more menu
		/// </summary>
		public bool ShouldShowMoreMenu => true;

		/// <summary>
		/// Whether to show list
		/// </summary>
		public bool ShouldShowList => true;

		/// <summary>
		/// observable links list
		/// </summary>
		public ObservableCollection<LinkCellInfo> entryLinkList { get; set; } = new ObservableCollection<LinkCellInfo>();
		/// <summary>
		/// links list
		/// </summary>
		public List<LinkCellInfo> LinksList { get; set; } = new List<LinkCellInfo>();
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="navigationService"></param>
		public LinksViewModel(IMvxNavigationService navigationService = null) : base(navigationService) {}

		/// <summary>
		/// prepare the view model
		/// </summary>
		/// <param name="parameter"></param>
		public void Prepare(LinksViewModelRequestParameter parameter)
		{
			_linksViewModelRequestParameter = parameter;
		}

		/// <summary>
		/// Override Initialize
		/// </summary>
		/// <returns></returns>
		public override async Task Initialize()
		{
			await base.Initialize();
			OldInit(_linksViewModelRequestParameter);
		}
		/// <summary>
		/// OldInit
		/// </summary>
		/// <param name="p"></param>
		public void OldInit(LinksViewModelRequestParameter p)
		{
			EntryId = p.EntryId;
			if (p.EntryId > 0)
			{
				// A cached Metadata object is reused and only its links are re-fetched; an
				// uncached entry builds a new Metadata with every fetch flag. Either way the
				// result arrives later through the Refreshed event.
				if (Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.ContainsKey(p.EntryId))
				{
					_metadata = Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache[p.EntryId];
					_metadata.UpdateEntryMetadata(MetadataFlags.FETCH_LINKS);
				}
				else
				{
					_metadata = new Model.BusinessLayer.Metadata.Metadata(entry, MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS | MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE | MetadataFlags.FETCH_CHECKOUTDETAIL);
				}
			}
			else if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
			{
				_metadata = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Metadata;
			}
			if (_metadata == null)
			{
				// With no entry id and no active new document there is nothing to show, and the
				// Refreshed handler is never attached.
				return;
			}
			_metadata.HideRulesError = false;

			if (_metadata.HasError)
			{
				ShowError(_metadata.Error, delegate (MessageDialogResult result)
				{
					base.Back();
				});
				return;
			}
			if (_metadata.Links == null || _metadata.Links.Count == 0)
			{
				//link list is empty
				IsEmpty = true;
			}
			else
			{
				//link list is not empty
				IsEmpty = false;
				RefreshEntryLinks();
			}

			// The handler is attached after the first refresh, so the initial list comes from
			// whatever Links the metadata already holds and later loads replace it.
			_metadata.Refreshed += MetadataRefreshed;
		}
		public override void Back()
		{
			base.Back();
		}
		/// <summary>
		/// Event handler for MetadataRefreshed event.
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">event args</param>
		private void MetadataRefreshed(object sender, EventArgs e)
		{
			// Errors are checked before the event-args type, so any refresh that leaves the
			// metadata in error shows the message and leaves the screen.
			if (_metadata.HasError)
			{
				ShowError(_metadata.Error, delegate (MessageDialogResult result)
				{
					base.Back();
				});
				return;
			}

			// Refreshed may fire with plain EventArgs; only MetadataUpdateEventArgs carries new
			// link data, so other notifications do nothing after the error check.
			if (!(e is MetadataUpdateEventArgs))
				return;

			Initialized = _metadata != null;
			RaisePropertyChanged(() => Initialized);
			RaisePropertyChanged(() => IsLoading);
			if (Initialized)
			{
				RefreshEntryLinks();
			}
		}

		/// <summary>
		/// RefreshEntryLinks
		/// </summary>
		private void RefreshEntryLinks()
		{
			// Refreshed can be raised off the UI thread, and entryLinkList is bound to the view,
			// so every change to it is made on the main thread.
			InvokeOnMainThread(() =>
			{
				if (_metadata.Links == null || _metadata.Links.Count == 0)
				{
					entryLinkList.Clear();
					IsEmpty = true;
					return;
				}

				//link list is not empty
				IsEmpty = false;
				if (entryLinkList.Count != 0)
					entryLinkList.Clear();
				// CreateLinkEnabled depends on metadata values that may change with a refresh, so
				// the binding is told to re-evaluate here.
				RaisePropertyChanged(() => CreateLinkEnabled);

				foreach (var link in _metadata.Links)
				{
					var linkCellInfo = new LinkCellInfo()
					{
						EntryId = EntryId,
						EntryLinkInfo = link,
						Metadata = _metadata,
						TargetEntryId = link.OtherEntryId,
						FolderPath = link.OtherEntryPath,
						Relation = (link.IsSource) ? Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[link.LinkTypeId].sourceName : Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[link.LinkTypeId].targetName,
						ReverseRelation = (link.IsSource) ? Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[link.LinkTypeId].targetName : Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes[link.LinkTypeId].sourceName,
						CustomDict = link.Properties,
						RefreshLinkList = delegate
						{
							// Each cell can ask for the whole list to be rebuilt, for example
							// after it changes its link.
							RefreshEntryLinks();
						},
						MasterOpenTargetEntryCommand = OpenTargetEntryCommand,
					};
					linkCellInfo.start();
					entryLinkList.Add(linkCellInfo);
				}
			}, true);
		}

		/// <summary>
		/// OpenTargetEntryCommand
		/// </summary>
		public ICommand OpenTargetEntryCommand
		{
			get
			{
				return new MvxCommand<LinkCellInfo>(info =>
				{
					// Links whose target could not be resolved cannot be opened, so the tap is
					// ignored.
					if (info.TargetEntry == null)
						return;
					// The current view is closed and the screen navigates back before the target
					// is opened, so the new screen is not stacked above this one.
					Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CloseViewMessage(this) { DocumentId = EntryId});
					Back();
					OpenEntryOperation.OpenEntry(info.TargetEntry,
						new Context() { ShowDocument = true, ShowFolder = true }, false,
						delegate (Type type, ContentViewModelParameter param)
						{
							if (param != null)
							{
								param.StackType = ViewModelStackType.Browser;
							}
							this.NavigatePublicWithTypeCast(type, param, null);
						}, true, true, false, info.TargetEntry.Entity.IsFolder ? 0 : info.TargetEntry.Entity.EntryID, 0, false);
					// When a folder is opened, the document this screen belongs to is also told to
					// close.
					if (info.TargetEntry.Entity.IsFolder)
					{
						Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DocumentCloseMessage(this) { DocumentId = EntryId });
					}
				});
			}
		}

		/// <summary>
		/// The page title.
		/// </summary>
		public string Title
		{
			get { return Strings.UI_LINKS; }
		}
		/// <summary>
		/// whether to show the create link option
		/// </summary>
		public bool ShouldShowCreateLink => Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes.Count > 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.EntryLink);
		/// <summary>
		/// whether is readonly
		/// </summary>
		public bool IsReadonly => Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly || (entry.Entity.IsCheckedOut && !entry.Entity.IsOwner);
		/// <summary>
		/// whether is enabled for creating link
		/// </summary>
		public bool CreateLinkEnabled => !IsReadonly && _metadata.VersionNum == 0 && Mvx.IoCProvider.Resolve<IMetadataManager>().LinkTypes.Count > 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().HasPrivilege(Privileges.EntryLink);

		/// <summary>
		/// property of UI_CREATE_LINK string from Strings
		/// </summary>
		public string CreateLinkText => Strings.UI_CREATE_LINK;
		/// <summary>
		/// CreateLink command
		/// </summary>
		public ICommand CreateLink
		{
			get
			{
				return new MvxCommand(() =>
				{
					if (DialogViewPresenter == null)
						return;

					var dialog = new FolderPickerDialogViewModel()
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

					// The picker starts in the current folder's listing. Its first page is
					// downloaded here if the listing has not been initialized yet.
					var listingId = Model.BusinessLayer.Listing.Entry.FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID);

					//get the listing
					var panelListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<Model.BusinessLayer.Listing.Entry.FolderListing>(listingId, false, true, null, SortType.Name_Asc_Repo);

					if (panelListing.ParentEntry == null)
					{
						panelListing.ParentEntry = Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder;
					}
					if (!panelListing.Initialized)
					{
						panelListing.DownloadPage(0);
					}

					dialog.Init(new EntryListingViewModelParameter()
					{
						ListingID = listingId,
						ShowDocument = true,
						ShowFolder = true
					});

					DialogViewPresenter.ShowDialog(dialog, delegate (FolderPickerDialogResult result)
					{
						if (!result.IsCanceled)
						{
							// Only a document can be picked (SelectDoc), so on OK the result's
							// Document is used as the link target.
							var openDocId = result.Document.Entity.EntryID;
							this.NavigatePublic<CreateLinkViewModelParameter>(typeof(CreateLinkViewModel), new CreateLinkViewModelParameter() { EntryId = EntryId, TargetEntryId = openDocId}, null);
						}
					});
				});
			}
		}
	}
}
