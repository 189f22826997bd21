/*
 * Shows the devices found by the scanner service as selectable entries and starts a scan that
 * leads to the scanner preview. The constructor clears the service's Scanners collection and
 * subscribes to its events. Initialize then starts the watcher, and each add, remove, replace or
 * reset on Scanners is copied into Devices. The selected entry drives CanScan. The scan command
 * saves a profile, creates a scan instance and an offline image file, goes back, sets up a
 * new-document context and opens the preview. Dispose stops the watcher and unsubscribes, undoing
 * the constructor and Initialize.
 */
using Newtonsoft.Json;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Presenters;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using n = Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class ScannerListViewModel : BaseViewModel, IMvxViewModel<NewDocumentViewModelRequest>
    {
        /// <summary>
        /// Wraps one IDeviceItem for the list and holds the selection flag that the outer
        /// SelectedDevice setter keeps in step.
        /// </summary>
        public class DeviceEntryViewModel : MvxViewModel
        {
            private bool _isSelected;

            public DeviceEntryViewModel(IDeviceItem item)
            {
                this.Item = item;
            }

            public string Id
            {
                get { return Item?.Id; }
            }

            public string Name
            {
                get { return Item?.Name; }
            }

            public bool IsScanner
            {
                // True only for ScannerItem instances; the Reset branch uses this to decide which
                // entries to drop.
                get { return Item is ScannerItem; }
            }

            public bool IsSelected
            {
                get { return _isSelected; }
                // Raises the change on every assignment, even when the value is the same.
                set
                {
                    _isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }

            public IDeviceItem Item { get; }

        }

        /// <summary>
        /// Set by Prepare(request); its ParentFolderId and SuggestedName are read when scanning and
        /// when building the preview request and new document.
        /// </summary>
        private NewDocumentViewModelRequest _request;

        protected IScannerService ScannerService = Mvx.IoCProvider.Resolve<IScannerService>();
        private readonly IOfflineFileManager _offlineFileManager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();
        /// <summary>
        /// Filled by ScanCommand; OpenPreviewer returns without navigating while this is null.
        /// </summary>
        private IScanInstance _scanInstance;
        /// <summary>
        /// Id of the offline image file created for this scan; it goes to the preview request and
        /// is the source of the images copied into the new document.
        /// </summary>
        private int _tempScannedFileId;
        private DeviceEntryViewModel _selectedDevice;

        public ObservableCollection<DeviceEntryViewModel> Devices { get; set; } = new ObservableCollection<DeviceEntryViewModel>();

        private readonly INewDocumentManager _newDocumentManager = Mvx.IoCProvider.Resolve<INewDocumentManager>();

        public ScannerListViewModel(IMvxNavigationService navService = null) : base(navService)
        {
            // The clear runs before the handlers are attached, so it raises nothing here, and
            // Devices and Scanners both start empty.
            ScannerService.Scanners.Clear();
            ScannerService.PropertyChanged += OnScannerServicePropertyChanged;
            ScannerService.Scanners.CollectionChanged += OnScannersCollectionChanged;
        }

        public override void Prepare()
        {
        }

        public void Prepare(NewDocumentViewModelRequest request)
        {
            _request = request;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Discovery starts only after base initialization; found devices arrive through
            // OnScannersCollectionChanged.
            this.OldStart();
        }

        public string Title
        {
            get { return n::Strings.UI_CONNECT_TO_SCANNER; }
        }

        private void OnScannerServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Both properties read IsSearchingScanners, so a change of the search flag
                // re-raises both.
                case nameof(ScannerService.IsSearchingScanners):
                    RaisePropertyChanged(() => IsSearchingScanners);
                    RaisePropertyChanged(() => ShowNoScannersString);
                    break;
            }
        }

        public bool IsSearchingScanners
        {
            get { return ScannerService.IsSearchingScanners; }
        }

        public string NoScannersString
        {
            get { return n::Strings.UI_EMPTY_SCANNERS; }
        }

        public bool ShowNoScannersString
        {
            // Example: search finished with no devices gives true; while a search runs it is false
            // even with an empty list.
            get { return !IsSearchingScanners && Devices.Count == 0; }
        }

        public override void Back()
        {
            base.Back();
        }

        public void OldStart()
        {
            ScannerService.StartWatcher();
        }

        public override void Dispose()
        {
            // Without removing the handlers, the service would keep this view model reachable
            // through its events.
            ScannerService.StopWatcher();
            ScannerService.PropertyChanged -= OnScannerServicePropertyChanged;
            ScannerService.Scanners.CollectionChanged -= OnScannersCollectionChanged;
            base.Dispose();
        }

        public DeviceEntryViewModel SelectedDevice
        {
            get { return _selectedDevice; }
            // Keeps at most one entry flagged. It clears the old entry's flag, flags the new one
            // and raises SelectedDevice and CanScan. Assigning the current value returns with no
            // events.
            set
            {
                if (_selectedDevice == value)
                {
                    return;
                }
                if (_selectedDevice != null)
                {
                    _selectedDevice.IsSelected = false;
                }
                _selectedDevice = value;
                if (_selectedDevice != null)
                {
                    _selectedDevice.IsSelected = true;
                }
                RaisePropertyChanged(() => SelectedDevice);
                RaisePropertyChanged(() => CanScan);
            }
        }


        private void OnScannersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Each new item gets a wrapper. If nothing is selected yet, the first entry whose
                // Id equals the latest profile's DeviceId, ignoring case, is selected. Example:
                // profile "ABC" selects device "abc".
                case NotifyCollectionChangedAction.Add:
                {
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        Devices.Add(new DeviceEntryViewModel(e.NewItems[i] as IDeviceItem));
                    }
                    var profile = ScannerService.LatestScannerProfile;
                    if (SelectedDevice == null && profile != null && Devices.Any(d => String.Equals(d.Id, profile.DeviceId, StringComparison.OrdinalIgnoreCase)))
                    {
                        SelectedDevice = Devices.First(d => String.Equals(d.Id, profile.DeviceId, StringComparison.OrdinalIgnoreCase));
                    }
                }
                    break;
                case NotifyCollectionChangedAction.Remove:
                {
                    // Entries are matched by Item.Id. If the removed entry was selected, the
                    // selection is cleared so CanScan turns false.
                    foreach (var item in e.OldItems)
                    {
                        var existingDevice = Devices.FirstOrDefault(entry => entry.Item.Id == (item as IDeviceItem)?.Id);
                        Devices.Remove(existingDevice);
                        if (SelectedDevice == existingDevice)
                        {
                            SelectedDevice = null;
                        }
                    }
                }
                    break;
                case NotifyCollectionChangedAction.Replace:
                {
                    // A replace with differing counts leaves Devices as it is.
                    if (e.NewItems.Count != e.OldItems.Count)
                        return;

                    // Each matched entry gets a new wrapper at the same index, so list order is
                    // kept. Old items with no matching entry are skipped.
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        var existingDevice = Devices.FirstOrDefault(entry => entry.Item.Id == (e.OldItems[i] as IDeviceItem)?.Id);
                        var pos = Devices.IndexOf(existingDevice);
                        if (pos >= 0)
                        {
                            Devices[pos] = new DeviceEntryViewModel(e.NewItems[i] as IDeviceItem);
                        }
                    }
                }
                    break;
                case NotifyCollectionChangedAction.Reset:
                {
                    DeviceEntryViewModel device;
                    // Removes entries one at a time until no scanner entry remains; entries that
                    // are not ScannerItem stay in the list.
                    while ((device = Devices.FirstOrDefault(entry => entry.IsScanner)) != null)
                    {
                        Devices.Remove(device);
                    }
                }
                    break;
            }
        }

        public ICommand ItemClickCommand
        {
            get
            {
                // A new command is built on each get; a click selects the tapped entry.
                return new MvxCommand<DeviceEntryViewModel>(item =>
                {
                    this.SelectedDevice = item;
                    RaisePropertyChanged(() => CanScan);
                });
            }
        }

        public bool CanConfigScanner
        {
            get
            {
                return SelectedDevice != null;
            }
        }

        public string ScanTitle
        {
            get { return n::Strings.UI_SCAN; }
        }

        public bool CanScan
        {
            get
            {
                return SelectedDevice != null;
            }
        }

        /// <summary>
        /// This property, ScanSetting and GetSettingsJsonFunc are set from outside and read only by
        /// ScanCommand.
        /// </summary>
        public object ScannerObject { get; set; }

        public IScanSetting ScanSetting { get; set; }

        /// <summary>
        /// Produces the settings JSON that is stored with the scanner profile.
        /// </summary>
        public Func<string> GetSettingsJsonFunc { get; set; }

        public ICommand ScanCommand
        {
            get
            {
                return new MvxCommand(
                    async () =>
                    {
                        // Order: the profile is saved first, then the scan instance is created,
                        // then an empty image file is made in the request's folder under the
                        // suggested name. Its Id is kept for the preview. Back closes this list
                        // before the preview opens.
                        ScannerService.SaveScannerProfile(SelectedDevice.Id, ScanSetting.ScanSource, GetSettingsJsonFunc.Invoke());
                        _scanInstance = ScannerService.CreateScanInstance(ScanSetting, ScannerObject);
                        _tempScannedFileId = (await _offlineFileManager.CreateImageFileWithImagesAsync(_request.ParentFolderId, _request.SuggestedName, null)).Id;
                        this.Back();
                        OpenPreviewer();
                    }
                );
            }
        }

        private void OpenPreviewer()
        {
            // Without a scan instance there is nothing to preview, so neither the document context
            // nor navigation is set up.
            if (_scanInstance == null)
            {
                return;
            }
            SetUpNewDocumentContext();

            // When logged in, the parent is the context manager's root entry. Otherwise the
            // request's folder is used and the file is flagged as an offline file being opened.
            // Both requests carry the temp file and scan instance ids.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                this.NavigatePublic<ScannerPreviewViewModel, ScannerPreviewViewModelRequest>(new ScannerPreviewViewModelRequest() {ParentFolderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID, SuggestedName = _request.SuggestedName, OfflineFileId = _tempScannedFileId, ScanInstanceId = _scanInstance.Id, IsUploading = true}, null);
            }
            else
            {
                this.NavigatePublic<ScannerPreviewViewModel, ScannerPreviewViewModelRequest>(new ScannerPreviewViewModelRequest() { ParentFolderId = _request.ParentFolderId, SuggestedName = _request.SuggestedName, IsOfflineFile = true, OfflineFileId = _tempScannedFileId, ScanInstanceId = _scanInstance.Id, IsOpeningOfflineFile = true, IsUploading = true}, null);
            }
        }

        private void SetUpNewDocumentContext()
        {
            // Any active new document is discarded, so the scan always starts a fresh one.
            if (_newDocumentManager.ActiveNewDocument != null)
            {
                _newDocumentManager.DiscardActiveNewDocument();
            }
            
            // The login state selects the CreateNewDocument overload. Only the offline call passes
            // the request's parent folder.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                _newDocumentManager.CreateNewDocument(_request.SuggestedName, false);
            }
            else
            {
                _newDocumentManager.CreateNewDocument(_request.ParentFolderId, _request.SuggestedName, true, true, false);
            }

            // Each image of the temp file is copied to the temp folder and mapped with its page
            // number, orientation and location. Processing is set to None.
            var scannedImages = _offlineFileManager.GetImages(_tempScannedFileId).Select(i => new Model.BusinessLayer.Upload.NewDocumentImage()
            {
                FileName = i.Name,
                FileLocation = _offlineFileManager.CopyToTempFolder(i.FullPath),
                ImageId = i.Id,
                ContentType = i.Type,
                ImageNumber = i.PageNumber,
                Orientation = i.Orientation,
                Latitude = i.Latitude,
                Longitude = i.Longitude,
                ProcessingOption = Model.BusinessLayer.Gallery.ImageProcessingOption.None,
            }).ToList();
            _newDocumentManager.ActiveNewDocument.AddImagesAsync(scannedImages);

            _newDocumentManager.InitSavedImages();
        }
    }
}
