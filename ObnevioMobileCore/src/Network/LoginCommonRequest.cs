/*
 * Base for login request bodies: callers set deviceType, while organization and uniqueID are read
 * from the server context and user settings each time they are accessed.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    public abstract class LoginCommonRequest
    {
        public int deviceType { get; set; }
        public string organization
        {
            get
            {
                // A null, empty or whitespace-only organization is sent as an empty string.
                if (String.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedOrganization))
                {
                    return "";
                }
                else
                {
                    return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedOrganization;
                }
            }
        }
        public string uniqueID { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().UniqueID; } }
    }
}
