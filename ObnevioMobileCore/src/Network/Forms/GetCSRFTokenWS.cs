using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Reads the anti-forgery (XSRF) token of the forms server session, sent back by later forms
    /// calls.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/csrftoken")]
    public class GetCSRFTokenWS : BaseWebService<string>
    {
        public override bool IsFormsApiCall => true;

        public override RestRequest BuildRequest()
        {
            RestRequest request = base.BuildRequest();
            // A redirect means the forms session is gone; it is not followed to the sign-in page.
            request.AllowClientToRedirect = false;
            return request;
        }

        /// <summary>
        /// The token comes as a JSON string or as plain text.
        /// </summary>
        protected override void ParseResponseJsonData(string jsonString)
        {
            var text = jsonString.Trim();
            if (text.StartsWith("\""))
                base.ParseResponseJsonData(text);
            else
                ResponseData = text;
        }
    }
}
