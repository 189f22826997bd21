/*
 * Keeps at most one polling operation in a static field. StartPolling creates and queues one only
 * when none exists, and StopPolling stops it and clears the field so a later start builds a new
 * one. Start launches the device's form notification service only if the user is logged into forms
 * and the add-on supports notifications.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    /// <summary>
    /// operation to start the service that scans the form user's inbox.
    /// </summary>
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class PollTaskCountOperation : ConcurrentOperation
    {
        private static PollTaskCountOperation _currentOperation;

        private PclTimer _timer;

        public static PollTaskCountOperation StartPolling()
        {
            // Repeated calls return the same running instance instead of queuing another one.
            if (_currentOperation == null)
            {
                _currentOperation = new PollTaskCountOperation();
                _currentOperation.AddToDefaultQueue();
            }
            return _currentOperation;
        }

        public static void StopPolling()
        {
            if (_currentOperation == null)
            {
                return;
            }

            _currentOperation.Stop();

            // Clearing the field after Stop lets the next StartPolling create and queue a fresh
            // operation.
            _currentOperation = null;
        }

        protected override void Start()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportFormsNotification)
            {
                Mvx.IoCProvider.Resolve<IDeviceUtil>().StartFormNotificationService();
            }
        }

        private void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            // The service is stopped only when the form manager holds a non-blank notification
            // token, but the operation is marked done either way.
            if (!string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IFormManager>().NotificationToken))
            {
                Mvx.IoCProvider.Resolve<IDeviceUtil>().StopFormNotificationService();
            }
            IsDone = true;
        }
    }
}
