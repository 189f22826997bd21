using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Settings;

using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
	/// <summary>
	/// View model for new document's location page.
	/// </summary>
	public class LocationVolumeViewModel : ContentViewModel, IMvxViewModel<ContentViewModelParameter>
	{
		#region Member Variables

		/// <summary>
		/// Working copies of the destination. They are written to the new document only in Confirm,
		/// so picker choices never reach it unless the user confirms.
		/// </summary>
		private Entry _currentLocation;

		/// <summary>
		/// A default pair means no volume is chosen. Its Key is 0 and its text is null, so
		/// VolumeName is null, and Confirm refuses to proceed.
		/// </summary>
		private KeyValuePair<int, string> _currentVolume;

		#region Mandatory Data

		private readonly NewDocument _newDocument;

		#endregion

		private ContentViewModelParameter _parameter;

		#endregion


		#region Methods

		public void Prepare(ContentViewModelParameter parameter)
		{
			_parameter = parameter;
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			base.OldInit(_parameter);
		}

		#endregion


		#region Properties

		#region Commands

		public ICommand ShowLocationPickerCommand
		{
			get
			{
				return new MvxCommand(ShowLocationPicker);
			}
		}

		public ICommand ShowVolumePickerCommand
		{
			get
			{
				return new MvxCommand(ShowVolumePicker);
			}
		}

		public ICommand ConfirmCommand
		{
			get
			{
				return new MvxCommand(Confirm);
			}
		}

		#endregion


		#region Header

		/// <summary>
		/// Title
		/// </summary>
		public string Title
		{
			get
			{
				if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableVolume)
				{
					return Strings.UI_LOCATION_AND_VOLUME;
				}
				return Strings.UI_DESTINATION_FOLDER;
			}
		}

		#endregion


		#region Main

		/// <summary>
		/// Name for current location.
		/// </summary>
		public string LocationName
		{
			get
			{
				if (_currentLocation != null)
				{
					return _currentLocation.FullPath;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Name for current volume.
		/// </summary>
		public string VolumeName
		{
			get
			{
				return _currentVolume.Value;
			}
		}
		#endregion


		#region Localization

		/// <summary>
		/// Localized location label.
		/// </summary>
		public string LocationString
		{
			get
			{
				return Strings.UI_DESTINATION_FOLDER;
			}
		}

		/// <summary>
		/// Localized volume label.
		/// </summary>
		public string VolumeString
		{
			get
			{
				return Strings.UI_VOLUME;
			}
		}
        #endregion
        #endregion


        #region Constructor
        public LocationVolumeViewModel(IMvxNavigationService navService = null) : base(navService)
		{
			// With no active new document, _newDocument stays null and both working values keep
			// their defaults. Confirm will then report a missing volume.
			if (Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument != null)
			{
				_newDocument = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument;

				if (_newDocument.Uploader != null)
				{
					// Subscribed here and removed in Dispose. The handler reads _newDocument,
					// which is always set while this subscription exists.
					_newDocument.Uploader.DocumentCreationError += OnDocumentCreationError;
				}

				_currentLocation = _newDocument.LocationFolder;
				_currentVolume = _newDocument.Volume;
            }
		}
		#endregion


		#region Methods

		public override void Dispose()
		{
			base.Dispose();
			if (_newDocument?.Uploader != null)
			{
				_newDocument.Uploader.DocumentCreationError -= OnDocumentCreationError;
			}
		}

		/// <summary>
		/// Handles document creation errors.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDocumentCreationError(object sender, EventArgs e)
		{
            // A creation error closes this page only when the document carries an Edoc.
            if (_newDocument.HasEdoc)
            {
                OnCloseView(false, false);
            }
        }

		/// <summary>
		/// Shows location picker and resets current location if any new destination is selected.
		/// </summary>
		private void ShowLocationPicker()
		{
			// Open folder picker at current location.
			string listingID = FolderListing.GetListingID(_currentLocation?.Entity.EntryID ?? Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID);
			// Only folders where the user may create documents can be picked. The listing opens at
			// the current location, or at the root entry when none is set.
			FolderPickerDialogViewModel folderPickerDialog = new FolderPickerDialogViewModel
			{
				Action = FolderPickerAction.NewDoc,
				ProhibitedEntryIDs = null,
				RecursiveProhibitedEntryIDs = null,
				RequireCreateDocumentRight = true,
				RequireCreateFolderRight = false,
			};

			// Add moving location so that the folder picker will initilize at the current folder
			FolderListing currentFolderListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(listingID, false, true, null, SortType.Name_Asc_Repo);
			// A listing with no parent takes the current location, which may itself still be null.
			if (currentFolderListing.ParentEntry == null)
			{
				currentFolderListing.ParentEntry = _currentLocation; // This could happen in volume section and user opens folder picker, but new doc manager's location is still null.
			}

			// Loads the first page before the picker binds to the listing.
			if (!currentFolderListing.Initialized)
			{
				currentFolderListing.DownloadPage(0);
			}
			folderPickerDialog.Init(new EntryListingViewModelParameter { ListingID = listingID, ShowDocument = true, ShowFolder = true});

			DialogViewPresenter.ShowDialog<FolderPickerDialogResult>(
				folderPickerDialog,
				(result) =>
				{
					// Cancelling leaves the current location unchanged.
					if (!result.IsCanceled)
					{
						_currentLocation = result.Folder;
						RaisePropertyChanged(() => LocationName);
					}
				});
		}

		/// <summary>
		/// Shows volume picker and resets current volume if any new volume is selected.
		/// </summary>
		private void ShowVolumePicker()
		{
			DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(
				new TextListPickerDialogViewModel
				{
					// Map the volume dictionary into List Picker Dialog items.
					Items = Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetVolumes()
						.Select((kvp) =>
						{
							return new ListPickerDialogItem { ItemId = kvp.Key, ItemText = kvp.Value };
						})
						.ToList(),
					Title = Strings.UI_VOLUME,
				},
				(result) =>
				{
					if (!result.IsCanceled)
					{
						// Stores the picked id and text together, so VolumeName shows the picked
						// item's text.
						_currentVolume = new KeyValuePair<int, string>(result.SelectedItem.ItemId, result.SelectedItem.ItemText);
						RaisePropertyChanged(() => VolumeName);
					}
				});
		}

		/// <summary>
		/// Confirms the location where the new document will be saved. 
		/// Ensures locatino is set before navigating to next page.
		/// </summary>
		private void Confirm()
		{
			// The choices are saved to the document even when the volume check below fails, so
			// they survive the error message. The page is left only once the volume key is
			// nonzero.
			if (_newDocument != null)
			{
				_newDocument.LocationFolder = _currentLocation;
				_newDocument.Volume = _currentVolume;
			}

			// Ensure volume is selected.
			if (_currentVolume.Key == 0)
			{
				ShowError(Strings.MSG_SELECT_VOLUME, null);
			}
			else
			{
				BackCommand.Execute(null);
			}
		}
		#endregion

		public bool DisableVolume
		{
			get
			{
				return Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableVolume;
			}
		}
	}
}
