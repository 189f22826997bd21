/*
 * Polls the server for import job statuses until the upload queue manager reports that nothing
 * needs further updates, or until errors make further polling pointless. One instance at a time is
 * kept in a static field, started by StartPoll and cleared by StopPoll. Each poll sends a request,
 * and its callback either hands the statuses to the upload queue manager or counts a failure. It
 * then schedules the next poll on a one-shot timer, 3 seconds after a success and at growing
 * delays after failures. Polling continues across many timer callbacks after Start returns, until
 * IsDone is set.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Upload;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Operation
{
    [BuildOwnQueue(1)]
    public class PollImportStatusOperation : ConcurrentOperation
    {
        #region private static fields

        /// <summary>
        /// The single running poller; null means no polling is active, and StartPoll will create a
        /// new one.
        /// </summary>
        private static PollImportStatusOperation _currentOperation;

        #endregion

        #region private const

        /// <summary>
        /// Base delay in seconds; failures add the increase each time, and the limit is 3 + 5 × 2 =
        /// 13 seconds.
        /// </summary>
        private const float POLL_PERIOD = 3;
        private const float RETRY_POLLING_PERIOD_INCREASE = 2;
        private const int STOP_POLLING_AFTER_RETRY = 5;

        #endregion

        #region private fields

        /// <summary>
        /// Next delay in seconds, reset to POLL_PERIOD after every successful poll.
        /// </summary>
        private float _retryPollingPeriod = POLL_PERIOD;

        #endregion

        #region public static members

        /// <summary>
        /// Repeated calls while polling is active return the same instance and queue nothing new.
        /// </summary>
        public static PollImportStatusOperation StartPoll()
        {
            if (_currentOperation == null)
            {
                _currentOperation = new PollImportStatusOperation();
                _currentOperation.AddToDefaultQueue();
            }
            return _currentOperation;
        }

        /// <summary>
        /// Marks the poller done and clears the static field, so a later StartPoll starts fresh.
        /// </summary>
        public static void StopPoll()
        {
            if (_currentOperation != null)
            {
                _currentOperation.Stop();
                _currentOperation = null;
            }
        }

        #endregion

        #region protected members

        protected override void Start()
        {
            Poll();
        }

        #endregion

        #region public members

        public void Stop()
        {
            IsDone = true;
        }

        #endregion

        #region private members

        private void PollAfterDelay(float seconds)
        {
            // A timer with an infinite period, so each call schedules exactly one later Poll.
            var timer = new PclTimer(state => Poll(), null, (int)(seconds * 1000), System.Threading.Timeout.Infinite);
        }

        private void Poll()
        {
            var ws = new GetImportJobStatusesWS
            {
                ShouldShowAlert = false
            };
            ws.AddResponseCallback(StatusesReceived);
            ws.Send();
        }

        private async void StatusesReceived(IWebService<GetImportJobStatusesResponse> wsResponse)
        {
            // A timer still pending after Stop sends one more request; this check drops its
            // response, so no further poll is scheduled.
            if (IsDone) return;

            if (wsResponse.HasError)
            {
                HandlePollFailure(wsResponse.Error);
            }
            else {
                await HandlePollSuccess(wsResponse.ResponseData);
            }
        }

        private void HandlePollFailure(Error error)
        {
            // A WebException that carries a server response stops polling without retries. A 404
            // additionally logs out and tells the user the add-on is too old.
            if (error.Exp is System.Net.WebException)
            {
                var webEx = (System.Net.WebException) error.Exp;
                if (webEx.Response != null)
                {
                    if (((System.Net.HttpWebResponse)webEx.Response).StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        LogOutOperation.LogOut();

                        ShowError(Resources.Strings.MSG_ADD_ON_TOO_OLD, null);
                    }

                    StopPoll();
                    return;
                }
            }
            
            // some error occurred
            if (_retryPollingPeriod > POLL_PERIOD + STOP_POLLING_AFTER_RETRY * RETRY_POLLING_PERIOD_INCREASE)
            {
                // too many retries
                StopPoll();
                return;
            }

            _retryPollingPeriod += RETRY_POLLING_PERIOD_INCREASE;
            PollAfterDelay(_retryPollingPeriod);
        }

        private async Task HandlePollSuccess(GetImportJobStatusesResponse statuses)
        {
            // Exceptions from the status update are swallowed, so polling continues as after a
            // normal success.
            try
            {
                // update and check if ready to stop polling
                if (await MvvmCross.Mvx.IoCProvider.Resolve<IUploadQueueManager>().UpdateStatusesReturnNoFurtherUpdateAsync(statuses))
                {
                    StopPoll();
                    return;
                }
            }
            catch (Exception)
            {
            }

            // reset retry period before next poll
            _retryPollingPeriod = POLL_PERIOD;
            PollAfterDelay(_retryPollingPeriod);
        }

        #endregion
    }
}
