/*
 * Submits form data through the WwwFormWebService base to BPM/API/a/FormsSubmissions and reads the
 * reply as text. It can add an action value to the body fields and a Referer header.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms.PaForms
{
    [BaseWebService.RelativePath("BPM/API/a/FormsSubmissions")]
    [BaseWebService.IgnoreSessionTimeout]
    public class SubmitPAFormWS : WwwFormWebService
    {
        public string Action { get; set; }

        public override bool IsPAApiCall => true;

        public override bool ExpectTextResponse => true;

        protected override Dictionary<string, object> ParseRequestData()
        {
            Dictionary<string, object> dictionary = base.ParseRequestData();
            // Adds action only when Action is not blank, and replaces any action entry already in
            // the base data.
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
            // A null or whitespace-only Referer sends no header.
            if (!string.IsNullOrWhiteSpace(Referer))
            {
                restRequest.Headers.Add("Referer", Referer);
            }
            return restRequest;
        }
    }
}
