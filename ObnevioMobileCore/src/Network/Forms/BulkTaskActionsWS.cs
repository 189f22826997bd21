/*
 * Base for bulk task calls that post a T to the forms API and expect one result per task.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Rest;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class BulkTaskActionsWS<T>
     : JsonWebService<T, List<BulkActionResultDC>> where T : class
    {
        public override bool IsFormsApiCall => true;

        protected override bool HandleFormError(string responseString, bool isJson, int httpStatusCode)
        {
            // An array body here is still the result list, so it is parsed, HasError cleared and
            // true returned; other bodies get the base handling.
            if (isJson && responseString.StartsWith("["))
            {
                ResponseData = JsonConverter.DeserializeObject<List<BulkActionResultDC>>(responseString);
                HasError = false;
                return true;
            }
            return base.HandleFormError(responseString, isJson, httpStatusCode);
        }
    }
}
