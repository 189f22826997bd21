/*
 * Searches users by name and returns TaskUserView items.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System.Collections.Generic;
    using Model.BusinessLayer;
    using Rest;

    [IgnoreSessionTimeout]
    [RelativePath("api/account/getusers")]
    public class GetPAUserListWS : PABaseWebService<List<TaskUserView>>
    {
        public string searchName { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var queryParameters = base.GetQueryParameters();
            // searchName is added even when null or empty, unlike the optional filters in
            // GetPATaskListWS. Add throws on a duplicate key.
            queryParameters.Add("searchName", searchName);
            return queryParameters;
        }
    }
}
