using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Fetches one team. Its path is the same as GetTeamsWS, and the team is selected by an "id"
    /// query value rather than by a path segment.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/team")]
    public class GetTeamWS : BaseWebService<TeamDC>
    {
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="TeamDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string TeamFields
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="TeamMemberDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string MemberFields
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="Role"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string RoleFields
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="UserDC"/> field to select. Valid values are "*" (select all) or a comma-separated list of values.
        /// </summary>
        public string UserFields
        {
            get;
            set;
        }

        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var parameters = new Dictionary<string, object>();
            // The indexer always sets id, even when it is 0.
            parameters["id"] = Id;
            AddStringParameter(parameters, "team_fields", TeamFields);
            AddStringParameter(parameters, "member_fields", MemberFields);
            AddStringParameter(parameters, "role_fields", RoleFields);
            AddStringParameter(parameters, "user_fields", UserFields);
            return parameters;
        }
    }
}
