/*
 * Fetches the users of one team as TaskUserView items.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System;
    using System.Collections.Generic;
    using Model.BusinessLayer;
    using Rest;

    [IgnoreSessionTimeout]
    [RelativePath("api/account/getteamusers")]
    public class GetPATeamUserListWS : PABaseWebService<List<TaskUserView>>
    {
        public Guid teamId { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var queryParameters = base.GetQueryParameters();
            // teamId is always added, even if it was never set; Add throws if the base already
            // holds that key.
            queryParameters.Add("teamId", teamId);
            return queryParameters;
        }
    }
}
