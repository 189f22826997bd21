/*
 * Polls a server for the status of background tasks identified by tokens, through one shared
 * static instance. StartPoll creates or reuses that instance, adds a token and schedules a poll
 * after one second. Each poll sends the whole token list, then retries unlocking any queued
 * entries. A response either reschedules the next poll or stops polling. Failures back off by two
 * seconds per retry, and a success resets the delay to three seconds. StopPoll clears both lists
 * and marks the instance done so late responses are ignored.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Resources;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class PollTaskStatusOperation: ConcurrentOperation
    {
        /// <summary>
        /// The single live poller; null whenever no polling is active, which makes the static
        /// queries return false.
        /// </summary>
        private static PollTaskStatusOperation _currentOperation;
        /// <summary>
        /// Entries still waiting to be unlocked, retried on every poll until their unlock callback
        /// reports true.
        /// </summary>
        private static List<Entry> _entryList = new List<Entry>();

        private const float POLL_PERIOD = 3f;
        private const float RETRY_POLLING_PERIOD_INCREASE = 2f;
        private const int STOP_POLLING_AFTER_RETRY = 5;

        private PclTimer _timer;
        /// <summary>
        /// Current delay between polls; grows after each failure and is reset by a successful
        /// response.
        /// </summary>
        private float _retryPollingPeriod = POLL_PERIOD;
        private List<string> _tokenList = new List<string>();
        #region Class Methods
        private void AddToken(string token)
        {
            _tokenList.Add(token);
        }

        public static void AddUnlockId(Entry entry)
        {
            _entryList.Add(entry);
        }

        /// <summary>
        /// With a token, only the first matching occurrence is removed; with null or empty, every
        /// token and every pending entry is dropped.
        /// </summary>
        public static void ClearToken(string token = null)
        {
            if (_currentOperation == null)
                return;
            if (!string.IsNullOrEmpty(token))
                _currentOperation._tokenList.Remove(token);
            else
            {
                _currentOperation._tokenList.Clear();
                _entryList.Clear();
            }
        }

        public static bool HasToken(string token)
        {
            return _currentOperation != null && !string.IsNullOrEmpty(token) && _currentOperation._tokenList.Contains(token);
        }

        public static bool TaskAvailable()
        {
            return _currentOperation != null && _currentOperation._tokenList.Count > 0;
        }

        /// <summary>
        /// A fresh instance is also added to the default queue, whose Start runs a poll, so the
        /// first poll does not depend only on the timer. Any pending timer is disposed so a new
        /// one-second poll replaces it.
        /// </summary>
        public static PollTaskStatusOperation StartPoll(string token)
        {
            if (_currentOperation == null)
            {
                _currentOperation = new PollTaskStatusOperation();
                _currentOperation.AddToken(token);
                _currentOperation.AddToDefaultQueue();
            }
            else
                _currentOperation.AddToken(token);
            if (_currentOperation._timer != null)
                _currentOperation._timer.Dispose();
            _currentOperation.PollAfterDelay(1f);
            return _currentOperation;
        }

        public static void StopPoll()
        {
            if (_currentOperation == null)
                return;
            // Clearing before nulling keeps the lists from carrying stale tokens into the next
            // StartPoll.
            ClearToken(null);
            _currentOperation.Stop();
            _currentOperation = null;
        }
        #endregion

        #region Member Methods
        protected override void Start()
        {
            Poll();
        }

        public void Stop()
        {
            IsDone = true;
        }

        private void PollAfterDelay(float seconds)
        {
            // Seconds become milliseconds for the due time, so 1.5 becomes 1500.
            _timer = new PclTimer(ignore => Poll(), null, (int)(seconds * 1000), -1);
        }

        private void Poll()
        {
            IWebService<List<Model.BusinessLayer.Managers.TaskManager.AsyncOpStatusForClient>> client;
            IRwsManager rwsMgr = Mvx.IoCProvider.Resolve<IRwsManager>();
            // Tokens must be unique in the RWS branch, since Dictionary.Add throws on a repeated
            // key, and every token is sent as an ImportEDoc task.
            if (!rwsMgr.ShouldUseRwsUpload)
                client = new TaskStatusesWS() { RequestData = new TaskListingRequest() { tokenList = _tokenList }, ShouldShowAlert = true };
            else
            {
                Dictionary<string, MobileEndStatus.RwsTaskType> tokenDict = new Dictionary<string, MobileEndStatus.RwsTaskType>();
                foreach(string token in _tokenList)
                {
                    tokenDict.Add(token, MobileEndStatus.RwsTaskType.ImportEDoc);
                }

                client = new RwsTaskStatusesWS() { RequestData = new RWSTaskListingRequest() { tokenDict = tokenDict }, ShouldShowAlert = false };
            }
                client.AddResponseCallback(StatusesReceived);
                client.Send();
            
            // Iterating a copy lets the callback remove entries from the live list during the
            // loop.
            foreach (Entry entry in _entryList.ToArray())
                entry.OrininalUnLockEntry(result =>
                {
                    if (result)
                        _entryList.Remove(entry);
                });
            
        }

        private async void StatusesReceived(IWebService<List<AsyncOpStatusForClient>> wsResponse)
        {
            // Stop sets IsDone, so a response that arrives after StopPoll is discarded rather than
            // rescheduling a poll.
            if (IsDone)
                return;
            if (wsResponse.HasError)
                HandlePollFailure(wsResponse.Error);
            else
                await HandlePollSuccess(wsResponse.ResponseData);
        }

        private void HandlePollFailure(Error error)
        {
            if (error.Exp is WebException)
            {
                WebException webex = (WebException)error.Exp;
                // Any failure that carries an HTTP response stops polling at once; a 404 also logs
                // out and shows an error first.
                if (webex.Response != null)
                {
                    HttpWebResponse errorResponse = (HttpWebResponse)webex.Response;
                    if (errorResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        LogOutOperation.LogOut();
                        ShowError(Strings.MSG_ADD_ON_TOO_OLD, null);
                    }
                    StopPoll();
                    return;
                }
            }
            // The limit is 3 + 2 × 4 = 11 seconds. After failures the delay goes 5, 7, 9, 11, then
            // 13, and the next failure finds 13 > 11 and stops, which is the sixth consecutive
            // failure.
            if (_retryPollingPeriod > POLL_PERIOD + RETRY_POLLING_PERIOD_INCREASE * (STOP_POLLING_AFTER_RETRY - 1))
                StopPoll();
            else
            {
                _retryPollingPeriod += RETRY_POLLING_PERIOD_INCREASE;
                PollAfterDelay(_retryPollingPeriod);
            }
        }

        private async Task HandlePollSuccess(List<AsyncOpStatusForClient> statuses)
        {
            try
            {
                if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
                {
                    // A copy is iterated because failed statuses are removed from the list passed
                    // on below. Their tokens leave the poll and their tasks are ended.
                    foreach (AsyncOpStatusForClient status in statuses.ToArray())
                    {
                        if (!string.IsNullOrEmpty(status.Error))
                        {
                            ClearToken(status.Token);
                            Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(status.Token);
                            statuses.Remove(status);
                        }
                        else
                        {
                            Mvx.IoCProvider.Resolve<IUploadQueueManager>().UpdateDocumentIdForRws(status);
                        }
                    }
                }

                // A true result means nothing more needs tracking, so polling ends without
                // rescheduling.
                if (await Mvx.IoCProvider.Resolve<IUploadQueueManager>().UpdateStatusesReturnNoFurtherUpdateAsync(statuses))
                {
                    StopPoll();
                    return;
                }
            }
            catch (Exception) { }
            _retryPollingPeriod = POLL_PERIOD;
            PollAfterDelay(_retryPollingPeriod);
        }
        #endregion
    }
}
