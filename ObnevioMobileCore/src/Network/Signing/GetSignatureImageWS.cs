/*
 * Asks the SignatureImage.aspx endpoint for a single signature's image. The signature is
 * identified by document ID, signature ID and the current repository name, all sent as query
 * parameters.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Rest;
using WebServiceHelpers = MvvmCross;
using IUserSettingsManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager;

namespace Obnevio.Mobile.Core.Network.Signing
{
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/SignatureImage.aspx")]
    public class GetSignatureImageWS : BaseWebService
    {
        public int DocumentId { get; set; }
        public int SignatureId { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            int documentid = DocumentId;
            int signatureId = SignatureId;
            // The repository name is resolved from the IoC container each time the parameters are
            // built, so it matches whatever the user settings hold at that moment.
            string repoName = WebServiceHelpers.Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "documentId", documentid },
                { "signatureId", signatureId },
                { "repoName", repoName }
            };
            return dictionary;
        }
    }
}
