/*
 * Discovers scanners and manages scan jobs and scanner profiles. StartWatcher and StopWatcher
 * bracket the scanner search, and Scanners, ScannersCount and IsSearchingScanners expose it with
 * change notification. Scan instances are created from a setting and a scanner object, then
 * fetched or removed by id, and profiles are saved and read per device id and integer source.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZXing.Client.Result;

namespace Obnevio.Mobile.Core.Service
{
    public interface IScannerService : INotifyPropertyChanged
    {
        bool IsSearchingScanners { get; }

        void StartWatcher();
        void StopWatcher();
        ObservableCollection<ScannerItem> Scanners { get; }

        int ScannersCount { get; }

        IScanInstance CreateScanInstance(IScanSetting setting, object scannerObject);

        IScanInstance GetScanInstance(string id);

        /// <summary>
        /// clearFiles defaults to true when a caller leaves it out.
        /// </summary>
        void RemoveScanInstance(string id, bool clearFiles = true);

        ScannerProfile GetScannerProfile(string deviceId, int source);

        ScannerProfile LatestScannerProfile { get; }

        ScannerProfile LatestScannerProfileFor(string deviceId);

        void SaveScannerProfile(string deviceId, int source, string settingsJson);
    }
}
