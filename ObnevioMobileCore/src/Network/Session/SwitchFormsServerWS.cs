/*
 * Logs into a different forms server through the inherited login call. Once the response is
 * parsed, it announces the switch and empties the list of forms servers marked as logged in.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.Network.Session
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/SwitchForms")]
    public class SwitchFormsServerWS : LoginToFormServerWS
    {
        protected override void ResponseParsed()
        {
            // Published before the list is cleared and before the base handling runs.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new LogoutMessage(this)
            {
                IsSwitchingFormsServer = true,
                FormsUrl = FormsServerUri.ToString()
            });

            // Locks on the collection itself, so it only excludes code that locks that same
            // instance.
            lock (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Clear();
            }

            base.ResponseParsed();
        }
    }
}
