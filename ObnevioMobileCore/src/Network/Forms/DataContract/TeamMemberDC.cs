using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// One user's membership in a team, with that member's own rights bits and roles.
    /// </summary>
    [DataContract(Name = "teamMember", Namespace = "")]
    public class TeamMemberDC
    {
        #region Properties
        /// <summary>
        /// Gets the unique identifier of this team member.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }
        /// <summary>
        /// Gets the unique identifier of the team to which the user belongs.
        /// </summary>
        [DataMember(Name = "teamId")]
        public int? TeamId { get; set; }
        /// <summary>
        /// Gets a binary switch indicating team admin rights.
        /// </summary>
        [DataMember(Name = "adminRights")]
        public long? AdminRights { get; set; }
        /// <summary>
        /// Gets a binary switch indicating team member rights.
        /// </summary>
        [DataMember(Name = "memberRights")]
        public long? MemberRights { get; set; }
        /// <summary>
        /// Gets the date the user joined the team.
        /// </summary>
        [DataMember(Name = "joinDate")]
        public DateTime JoinDate { get; set; }
        /// <summary>
        /// Gets the date the user left the team.
        /// </summary>
        [DataMember(Name = "leaveDate")]
        public DateTime? LeaveDate { get; set; }
        /// <summary>
        /// Gets the user assigned to this role. 
        /// This value is ignored when included in the request body of the Create Team or 
        /// Update Team endpoints (instead, the team’s owner becomes the team creator) or when included in the request body of the Update Team Member Roles endpoint.
        /// </summary>
        [DataMember(Name = "user")]
        public UserDC User { get; set; }
        /// <summary>
        /// Gets the roles to which this member is assigned.
        /// </summary>
        [DataMember(Name = "roles")]
        public List<TeamRoleDC> Roles { get; set; }
        #endregion
    }
}
