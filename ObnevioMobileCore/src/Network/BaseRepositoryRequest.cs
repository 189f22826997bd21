/*
 * Request base whose repository name is read from the registered user settings manager each time
 * an instance is constructed, so a request made before that manager is registered fails at
 * construction.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network
{
    public class BaseRepositoryRequest
    {
        public string repository { get; set; } = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
    }
}
