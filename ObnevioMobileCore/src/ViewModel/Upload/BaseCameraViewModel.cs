/*
 * A base for camera view models that close themselves when a CameraCloseMessage arrives, except on
 * Windows, where the message is ignored. The subscription is taken in the constructor and dropped
 * in Dispose after base disposal. OnCameraViewCreated can take it again once it has been released.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class BaseCameraViewModel : ContentViewModel
    {
        private MvxSubscriptionToken _token;

        public BaseCameraViewModel(IMvxNavigationService navService = null) : base(navService)
        {
            if (_token == null)
            {
                _token = Messenger.Subscribe<CameraCloseMessage>(MessageReceived);
            }
        }

        /// <summary>
        /// Subscribes only when no token is held, for example after Dispose has released it, so
        /// subscriptions never stack.
        /// </summary>
        public void OnCameraViewCreated()
        {
            if (_token == null)
            {
                _token = Messenger.Subscribe<CameraCloseMessage>(MessageReceived);
            }
        }

        private void MessageReceived(CameraCloseMessage message)
        {
            if (BaseApp.Platform != PlatformType.Windows)
            {
                // IsClosing is set before the close event is raised, so handlers already see it.
                IsClosing = true;
                OnCloseView(new CameraCloseViewEventArgs());
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // A second Dispose, or one after no subscription was taken, skips the unsubscribe.
            if (_token == null)
            {
                return;
            }

            Messenger.Unsubscribe<CameraCloseMessage>(_token);
            _token = null;
        }
    }

    public class CameraCloseViewEventArgs : CloseViewEventArgs
    {
        public CameraCloseViewEventArgs() : base()
        {
        }
    }
}
