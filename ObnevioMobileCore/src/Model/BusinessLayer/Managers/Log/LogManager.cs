using System;
using MvvmCross;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Resources;
using System.Linq;
using Obnevio.Mobile.Core.Network.Log;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Log
{
    /// <summary>
    /// Log manager.
    /// </summary>
    public class LogManager : ILogManager
    {
        public event EventHandler HasAppLogsChanged;

        public static LogManager Instance => _instance;

        private readonly AppLogRepository _appLogRepository = new AppLogRepository();
        private static readonly LogManager _instance = new LogManager();

        /// <summary>
        /// Cache the logs and then save the logs in the database when
        /// 1) The count of the logs in the cache is bigger than APP_LOG_CACHE_SIZE. Chnage APP_LOG_CACHE_SIZE to fine-tine the performance
        /// 2) The time when for the first time attempting to upload logs, after opening the app
        /// 3) Every AppLog.APP_LOG_UPLOAD_PERIOD_DAYS (1 day)
        /// </summary>
        private static List<AppLog> _appLogCache = new List<AppLog>();
        /// <summary>
        /// SaveLog flushes when the cache already holds this many entries, so it never exceeds 50.
        /// The 51st call writes 50 rows and keeps one in memory.
        /// </summary>
        private const int APP_LOG_CACHE_SIZE = 50;

        public LogManager()
        {
        }

        #region Properties of the Log Manager

        private bool _hasAppLogs;
        public bool HasAppLogs
        {
            get => _hasAppLogs;
            set
            {
                if (_hasAppLogs != value)
                {
                    _hasAppLogs = value;
                    // Raised only when the value actually changes.
                    HasAppLogsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Log entrypoints

        /// <summary>
        /// Saves the log.
        /// </summary>
        /// <param name="appLog">App log.</param>
        public void SaveLog(AppLog appLog)
        {
            // Do not log when AppLoggingEnabled is disabled.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AppLoggingEnabled)
            {
                return;
            }

            try
            {
                // If there are APP_LOG_CACHE_SIZE or more unsaved log messages, save the logs in bulk.
                lock (_appLogCache)
                {
                    // The flush happens before Add, so the new entry always stays in memory until
                    // the next flush.
                    if (_appLogCache.Count >= APP_LOG_CACHE_SIZE)
                    {
                        FlushAppLogCache();
                    }
                    _appLogCache.Add(appLog);
                }

                // Set after every accepted entry. Only DeleteLog sets it back to false.
                HasAppLogs = true;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region LogManager Upload Methods

        // LogManager retrieves all app logs from the database.
        // It groups the app logs according to the obnevio server. Then, it sends a request to upload the logs.
        // On success, runs the delete function to remove the logs from the database.
        private void FlushAppLogCache()
        {
            // Callers hold the lock on _appLogCache. The list is copied so the repository gets a
            // snapshot that Clear does not empty.
            if (_appLogCache != null && _appLogCache.Count > 0)
            {
                var copiedAppLogs = new List<AppLog>(_appLogCache);
                SaveLogs(copiedAppLogs);
                _appLogCache.Clear();
            }
        }

        /// <summary>
        /// Save a list of AppLog
        /// </summary>
        /// <param name="appLogs">List of AppLog to save</param>
        private void SaveLogs(List<AppLog> appLogs)
        {
            try
            {
                lock (_appLogRepository)
                {
                    _appLogRepository.SaveAllEntities(appLogs, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Amount of time between app log uploads in days. Edit to fine-tune the performance of the app.
        /// </summary>
        public readonly int APP_LOG_UPLOAD_PERIOD_DAYS = 1;
        // Use ShouldUploadLog to determine when AppLogs should be uploaded
        // The goal is to upload app logs AppLog.APP_LOG_UPLOAD_PERIOD_DAYS after the last upload occurred
        private DateTime _lastUploadTime = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// _lastUploadTime starts in 1970, so the first check after launch is always due. Later
        /// checks wait a full APP_LOG_UPLOAD_PERIOD_DAYS, e.g. an upload at 09:00 allows the next
        /// at 09:00 the following day. Always false while AppLoggingEnabled is off.
        /// </summary>
        public bool ShouldUploadLog
        {
            get
            {
                // Do not upload log when AppLoggingEnabled is disabled.
                return (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AppLoggingEnabled && DateTime.Now >= _lastUploadTime.AddDays(APP_LOG_UPLOAD_PERIOD_DAYS));
            }
        }

        /// <summary>
        /// Uploads the log to Obnevio Mobile.
        /// </summary>
        public void UploadAllLogs(bool isFromUploadButton = false)
        {
            // The upload button bypasses both the period and the AppLoggingEnabled check.
            if (!ShouldUploadLog && !isFromUploadButton)
            {
                return;
            }

            try
            {
                lock (_appLogCache)
                {
                    FlushAppLogCache(); // We upload from the saved logs, so flush the cache while still locking it.
                }
                
                // Grouping and sending run about two seconds later on a pool thread. This method
                // returns before then, so the catch below does not cover that work.
                System.Threading.Tasks.Task
                .Delay(2000)
                .ContinueWith(
                        (ignore) =>
                        {
                            var logs = GetGroupedLogs();
                            // There may be no logs to upload
                            if (logs != null && logs.Keys.Count > 0)
                            {
                                foreach (var server in logs.Keys)
                                {
                                    UploadLogsToServer(server, logs[server], isFromUploadButton);
                                }
                                // Stamped once the sends are started, not when a server answers,
                                // and only if there were logs. With none, the next call tries
                                // again.
                                _lastUploadTime = DateTime.Now;
                            }
                        }
                    );
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Groups app logs according to the Obnevio server in which they were logged
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, List<AppLog>> GetGroupedLogs()
        {
            Dictionary<string, List<AppLog>> result = new Dictionary<string, List<AppLog>>();
            
            IEnumerable<AppLog> allLogs = null;
            lock (_appLogRepository)
            {
                // Ordering by LogDateTime keeps each server's list in time order.
                allLogs = this._appLogRepository.GetEntities().OrderBy(l => l.LogDateTime);
            }
            if (allLogs == null)
            {
                return result;
            }

            foreach (var appLog in allLogs)
            {
                if (result.Keys.Contains(appLog.MobileServer) && result[appLog.MobileServer].Count > 0)
                {
                    result[appLog.MobileServer].Add(appLog);
                }
                else
                {
                    List<AppLog> logs = new List<AppLog> { appLog };
                    result[appLog.MobileServer] = logs;
                }
            }

            return result;
        }

        // Upload the logs to the Obnevio Mobile server and delete the logs that were
        // successfully uploaded from the app
        private void UploadLogsToServer(string server, List<AppLog> logs, bool isFromUploadButton = false)
        {
            UploadAppLogsWS webService = new UploadAppLogsWS();
            // new Uri throws for a server value that is not an absolute URI, which stops the loop
            // over any remaining servers.
            webService.RealServerUri = new Uri(server);
            webService.RequestData = new UploadAppLogsRequest { appLogs = logs };
            // Failures show no alert. The logs stay stored and are sent again on the next upload.
            webService.ShouldShowAlert = false;
            webService.AddResponseCallback(response =>
            {
                // When the app upload fails, WebService.ResponseData = null
                // DeleteLog method is implemented to do nothing if "null" is passed in.
                if (!response.HasError && response.ResponseData != null)
                {
                    // We made sure logIds is not null
                    var logIds = response.ResponseData.ToList();

                    if (isFromUploadButton && logIds.Count > 0)
                    {
                        Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowToast(string.Format(Strings.MSG_APP_LOG_UPLOAD_SUCCESS_FORMATTER, server),
                            ToastType.Default,
                            ToastDuration.Short);
                    }

                    // Only the IDs the server returned are deleted, so logs it did not accept
                    // remain for a later upload.
                    DeleteLog(logIds);
                }
            });
            webService.Send();
        }

        /// <summary>
        /// Receiving list of log Ids to delete. Nothing is deleted if the list is null or empty
        /// </summary>
        /// <param name="logIds">List of log Ids to delete</param>
        private void DeleteLog(List<int> logIds)
        {
            try
            {
                // We should always DeleteLog(List logIds of successfully uploaded logs.
                if (logIds != null && logIds.Count > 0)
                {
                    lock (_appLogRepository)
                    {
                        _appLogRepository.DeleteLogs(logIds);
                        // Recomputed inside the same lock so it reflects the deletions just made.
                        this.HasAppLogs = this._appLogRepository.GetEntities().Count() > 0;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
