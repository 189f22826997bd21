using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Holds the analytics access key and the identifiers analytics events carry: the cloud
    /// account as the group, the signed-in user, the repository and the forms user. The
    /// identifiers are taken from the signed-in session whenever a non-empty key is set, and again
    /// by UpdateIds.
    /// </summary>
    public class SegmentService : ISegmentService
    {
        private string _accessKey;

        public string AccessKey
        {
            get { return _accessKey; }
            set
            {
                _accessKey = value;
                if (!string.IsNullOrEmpty(value))
                {
                    UpdateIds();
                }
            }
        }

        public string FormId { get; private set; }

        public string GroupId { get; private set; }

        public string RepositoryId { get; private set; }

        public string UserId { get; private set; }

        public void UpdateIds()
        {
            if (Mvx.IoCProvider.CanResolve<IContextManager>())
            {
                GroupId = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext?.AccountId;
            }
            if (Mvx.IoCProvider.CanResolve<IUserSettingsManager>())
            {
                var userSettings = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
                UserId = userSettings.CurrentUserId;
                RepositoryId = userSettings.CurrentRepositoryId;
                FormId = userSettings.FormUsername;
            }
        }
    }
}
