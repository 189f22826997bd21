/*
 * Logs the user out by stopping background work, telling the server, and then resetting cached
 * session state held in managers and static contexts. LogOut queues the operation, and Start calls
 * the static LogOutActionAsync with a continuation. That method cancels tasks, drops stored failed
 * requests, pauses uploads and sends LogOutWS, then does all local cleanup in the response
 * callback. The continuation publishes the logout and reset messages, asks the main thread to
 * cancel all operations, and marks the operation done.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Operation
{
    public class LogOutOperation : ConcurrentOperation
    {
        /// <summary>
        /// Builds the operation and adds it to the default queue before returning it, so callers
        /// always get an already-queued instance.
        /// </summary>
        public static LogOutOperation LogOut()
        {
            var operation = new LogOutOperation();
            operation.AddToDefaultQueue();
            return operation;
        }

        /// <summary>
        /// The operation is not finished when Start returns, because IsDone is set only inside the
        /// continuation. RepoId uses the repository GUID and falls back to the repository name when
        /// the GUID is null.
        /// </summary>
        protected override void Start()
        {
            LogOutActionAsync(() =>
            {
                Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new LogoutMessage(this)
                {
                    RepoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName
                });

                Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new ResetEmbeddedWebViewMessage(this));

                InvokeOnMainThread(() =>
                {
                    CancelAllOperationsRecursive(true);
                    Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new ClearContentViewMessage(this));
                }, true);

                IsDone = true;
            });
        }

        /// <summary>
        /// Can also be called on its own with no thenAction, in which case only the shared cleanup
        /// runs. The failed-request store is emptied before the server logout, so requests that
        /// failed under the old session are not kept for ResendFailedRequest.
        /// </summary>
        public static async void LogOutActionAsync(Action thenAction = null)
        {
            Mvx.IoCProvider.Resolve<ITaskManager>()?.CancelAll();

            BaseWebService.ClearFailedRequest();

            // Uploads are paused before the logout request is built, and while documents are still
            // outstanding the method polls once a second before going on.
            Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsPaused = true;
            if (!Mvx.IoCProvider.Resolve<IUploadQueueManager>().AreAllDocumentsUploaded)
            {
                // Wait for upload queue to stop uploading new document
                while (!Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsPaused)
                {
                    await Task.Delay(1000);
                }
            }

            // Alerts are off for the logout call, and the callback never inspects the response, so
            // the reset below does not depend on what the server returns.
            var logoutWebService = new LogOutWS { ShouldShowAlert = false };
            logoutWebService.AddResponseCallback(async (response) =>
            {

                Mvx.IoCProvider.Resolve<IUserSettingsManager>()?.LocalRepo?.ResetLoginInformation();
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearch = null;

                Mvx.IoCProvider.Resolve<IOfflineFormManager>()?.CancelAll();

                Mvx.IoCProvider.Resolve<ILoginProfileManager>()?.ClearLastLoginProfileCredential();
                ContextManager.JustLoggedOut = true;
                ContextManager.ShouldPreventWindowsAuthAutologin = true;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn = false;
                Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplytoAll = false;
                UrlViewModel.HandleNextRequest();
                Mvx.IoCProvider.Resolve<IMetadataManager>()?.MetadataCache?.Clear();
                lock (Mvx.IoCProvider.Resolve<IUserSettingsManager>()?.LoggedInFormServers)
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>()?.LoggedInFormServers?.Clear();
                }
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey = null;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().BingMapsAPIKey = null;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFileShareEnabled = false;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormSyncRunning = false;
                Mvx.IoCProvider.Resolve<IEsriUtil>()?.SignOut();

                var loginProfile = Mvx.IoCProvider.Resolve<ILoginProfileManager>()?.LastLoginProfile;
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey = "";

                var serverContext = Mvx.IoCProvider.Resolve<IContextManager>()?.ServerContext;
                // The Forms SSO logout is sent only when the first selected form server uses SSO
                // and a Forms server URI is still set. It is awaited so that it finishes before
                // FormsServerUri is cleared on the next line.
                if (serverContext?.SelectedFormServers != null && serverContext.SelectedFormServers.Count > 0 && serverContext.SelectedFormServers[0].UseSSO && BaseWebService.FormsServerUri != null)
                {
                    var formLogOutWebService = new FormLogOutWS();
                    await formLogOutWebService.SendAsync();
                }
                BaseWebService.FormsServerUri = null;

                // thenAction runs once the file store is cleared, either right away or on
                // completion, so the caller's logout messages follow the file cleanup. The handler
                // is added before the check, so a clear that ends in between is not missed, and
                // thenAction runs only once.
                var clearFileStoreOperation = ClearFileStoreOperation.ClearFileStore();
                // 0 means thenAction has not run yet. Interlocked.Exchange sets the flag to 1 and
                // returns the old value, so only the first of the handler or the check below to
                // see 0 invokes it.
                int thenActionStarted = 0;
                clearFileStoreOperation.OperationCompleted += (object sender, EventArgs e) =>
                {
                    if (Interlocked.Exchange(ref thenActionStarted, 1) == 0)
                        thenAction?.Invoke();
                };
                if (clearFileStoreOperation.IsCompleted && Interlocked.Exchange(ref thenActionStarted, 1) == 0)
                {
                    thenAction?.Invoke();
                }

                // These resets come after the file-store check, so thenAction and its messages may
                // already have run by the time they happen.
                Mvx.IoCProvider.Resolve<IExtensionService>()?.SharedShareExtensionViewModel?.UpdateLoginInformation();
                Mvx.IoCProvider.Resolve<IContextManager>()?.ServerContext?.PAFormsCookies?.ClearCookies();

                Mvx.IoCProvider.Resolve<IUserSettingsManager>().PAUserId = null;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsLandingPageEnabled = false;
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CustomizedButtons = null;

                Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().ClearCredential();
                Mvx.IoCProvider.Resolve<IRwsManager>().Reset();
            });
            logoutWebService.Send();
        }
    }
}
