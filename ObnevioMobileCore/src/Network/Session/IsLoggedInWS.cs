using Obnevio.Mobile.Core.Model;
using IContextManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IContextManager;
using MvvmCross;
using Resources = Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Network.Session
{
	/// <summary>
	/// Check to see if this session is logged in. A valid session should have logged in at least once. 
	/// Use this method to make sure that this session is still valid. A session that is logged out is not valid. 
	/// Use this method to determine whether to take the user to session page. 
	/// For example:  Take the user to the login page when the session is timed out.
	/// </summary>
	[BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/IsLoggedIn")]
	public class IsLoggedInWS : JsonWebService<BaseRepositoryRequest, bool> 
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            // A false reply means the session is no longer valid. Throwing makes callers treat it
            // as a session timeout.
            if (!this.ResponseData)
            {
                // Code 9 with source AddOn marks this error as a session timeout.
                throw new ErrorException(new Error(Obnevio.Mobile.Core.Resources.Strings.MSG_SESSION_TIMED_OUT)
                {
                    Source = ErrorSource.AddOn,
                    Code = 9
                });
            }
        }
    }
}
