/*
 * Sends the device name, OS version and app version string to the server in a SendDeviceInfoWS
 * request with alerts suppressed. SendDeviceInfo creates the operation and queues it. Start builds
 * and sends the request, then marks the operation done.
 */
using Obnevio.Mobile.Core.Network;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation
{
    public class SendDeviceInfoOperation : ConcurrentOperation
    {
        public static SendDeviceInfoOperation SendDeviceInfo()
        {
            var op = new SendDeviceInfoOperation();
            op.AddToDefaultQueue();
            return op;
        }

        protected override void Start()
        {
            // Resolved when Start runs, so IDeviceUtil must be registered with the IoC provider by
            // then.
            var deviceUtil = Mvx.IoCProvider.Resolve<Util.IDeviceUtil>();
            var ws = new SendDeviceInfoWS()
            {
                RequestData = new SendDeviceInfoRequest()
                {
                    name = deviceUtil.DeviceName,
                    osVersion = deviceUtil.OsVersion,
                    appVersion = deviceUtil.VersionString
                },
                ShouldShowAlert = false
            };

            ws.Send();
            // Set as soon as Send returns; no response or error is inspected here.
            IsDone = true;
        }
    }
}
