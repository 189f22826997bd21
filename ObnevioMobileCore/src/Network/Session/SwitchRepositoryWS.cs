/*
 * Switches repository through the inherited login call and, after parsing, publishes a logout
 * message flagged as a repository switch before the base handling runs.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.Network.Session
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/SwitchRepository")]
    public class SwitchRepositoryWS : LoginWithDeviceTypeWS
    {
        protected override void ResponseParsed()
        {
            // RepoId is read from user settings before base.ResponseParsed runs, so it holds
            // whatever value the settings have at that point.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new LogoutMessage(this)
            {
                IsSwitchingRepository = true,
                RepoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurRepoId
            });

            base.ResponseParsed();
        }
    }
}
