using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Response envelope for a page of teams. TotalCount is nullable and stays null if the server
    /// leaves it out.
    /// </summary>
    [DataContract(Name = "teamResponse", Namespace = "")]
    public class TeamDCListResponse
    {
        [DataMember(Name = "totalCount")]
        public int? TotalCount
        {
            get;
            set;
        }

        [DataMember(Name = "teams")]
        public List<TeamDC> TeamDCList
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Lists teams, with field selection, paging and sorting.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/team")]
    public class GetTeamsWS : BaseWebService<TeamDCListResponse>
    {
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

        public int? Limit
        {
            get;
            set;
        }

        public int? Offset
        {
            get;
            set;
        }

        public string Sort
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
            AddStringParameter(parameters, "team_fields", TeamFields);
            AddStringParameter(parameters, "member_fields", MemberFields);
            AddStringParameter(parameters, "role_fields", RoleFields);
            AddStringParameter(parameters, "user_fields", UserFields);
            // Limit and offset give the page size and the starting position, as in the other list
            // calls.
            AddIntegerParameter(parameters, "limit", Limit);
            AddIntegerParameter(parameters, "offset", Offset);
            AddStringParameter(parameters, "sort", Sort);
            return parameters;
        }
    }
}
