/*
 * Triggers a business process on the FORMS API by sending a JSON body that holds the main process
 * id. A reply whose Status is "error" becomes an exception that carries the server's Message, so
 * callers see failure as a throw, not as a status to check.
 */
using System;
using System.Xml.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class BusinessProcessManualTriggerRequest
    {
        public int mainProcessId { get; set; }
    }

    public class BusinessProcessManualTriggerResponse
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public string RedirectUrl { get; set; }
    }

    /// <summary>
    /// Implements starting a business process.
    /// </summary>
    [BaseWebService.RelativePath("BusinessProcess/ManualTrigger")]
    public class BusinessProcessManualTriggerWS : BaseJsonWebService<BusinessProcessManualTriggerRequest, BusinessProcessManualTriggerResponse>
    {
        public override bool IsFormsApiCall => true;

        protected override void ParseResponseJsonData(string jsonString)
        {
            // Base parsing runs before the check, which then reads ResponseData.
            base.ParseResponseJsonData(jsonString);
            // The comparison is exact and case-sensitive, so only "error" throws; any other
            // status, including "Error", returns normally.
            if (ResponseData.Status == "error")
            {
                throw new Exception(ResponseData.Message);
            }
        }
    }
}
