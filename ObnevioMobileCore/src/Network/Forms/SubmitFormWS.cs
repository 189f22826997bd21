/*
 * Submits form data through the WwwFormWebService base to Form/Submit and reads the reply as text.
 * It can add an action field and a Referer header.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [BaseWebService.RelativePath("Form/Submit")]
    public class SubmitFormWS : WwwFormWebService
    {
        public string Action { get; set; }

        public override bool IsFormsApiCall => true;

        public override bool ExpectTextResponse => true;

        protected override Dictionary<string, object> ParseRequestData()
        {
            Dictionary<string, object> dictionary = base.ParseRequestData();
            // A null or blank Action leaves the base data unchanged; any other value sets or
            // replaces the action key.
            if (!string.IsNullOrWhiteSpace(Action))
            {
                dictionary["action"] = Action;
            }
            return dictionary;
        }

        public string Referer { get; set; }

        protected override Obnevio.Mobile.Core.Network.Rest.RestRequest CreateRequestObject(Uri url)
        {
            Obnevio.Mobile.Core.Network.Rest.RestRequest restRequest = base.CreateRequestObject(url);
            // The header is added only when Referer is not blank.
            if (!string.IsNullOrWhiteSpace(Referer))
            {
                restRequest.Headers.Add("Referer", Referer);
            }
            return restRequest;
        }
    }
}
