using Obnevio.Mobile.Core.Model.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// A team, plus the requesting user's rights in it. The bit fields Settings, YourMemberRights
    /// and YourAdminRights are read through the helper methods below.
    /// </summary>
    [DataContract(Name = "team", Namespace = "")]
    public class TeamDC : UpdatableObject
    {
        #region Properties
        /// <summary>
        /// Get the unique identifier of this object.
        /// </summary>
        [DataMember(Name = "id")]
        public int? Id { get; set; }
        /// <summary>
        /// Gets the tenant ID of the user making the request.
        /// </summary>
        [DataMember(Name = "tenantId")]
        public int? TenantId { get; set; }
        /// <summary>
        /// Gets the team name.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets the team description.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets the bit array containing binary switches for team settings.
        /// The current available settings comprise AutoAssign and AllOrNothing.
        /// </summary>
        [DataMember(Name = "settings")]
        public long? Settings { get; set; }
        /// <summary>
        /// Gets the date on which this object was created.
        /// Property setter is not used as it is set by the server.
        /// </summary>
        [DataMember(Name = "dateCreated")]
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Gets the user who has created this team.
        /// Property setter is not used as it is set by the server.
        /// </summary>
        [DataMember(Name = "createdBy")]
        public UserDC CreatedBy { get; set; }
        /// <summary>
        /// Gets a list of team members.
        /// </summary>
        [DataMember(Name = "members")]
        public List<TeamMemberDC> Members { get; set; }
        /// <summary>
        /// Gets the rights the requesting user has as a member of this team.
        /// For example, someone who is a member of this team has the right to view it.
        /// </summary>
        [DataMember(Name = "yourMemberRights")]
        public long? YourMemberRights { get; set; }
        /// <summary>
        /// Gets the rights the requesting user has as an admin of this team.
        /// For example, someone who is an admin has the right to edit the team and add or remove members.
        /// </summary>
        [DataMember(Name = "yourAdminRights")]
        public long? YourAdminRights { get; set; }
        /// <summary>
        /// Gets the roles available for this team.
        /// </summary>
        [DataMember(Name = "roles")]
        public List<TeamRoleDC> Roles { get; set; }
        /// <summary>
        /// Gets count of tasks for the current user that belong to the team.
        /// </summary>
        [DataMember(Name = "myTaskOwnedCount")]
        public int? MyTaskOwnedCount { get; set; }
        /// <summary>
        /// Gets count of available tasks in the team.
        /// </summary>
        [DataMember(Name = "myTaskAvailableCount")]
        public int? MyTaskAvailableCount { get; set; }
        #endregion Properties

        #region Support Functions
        /// <summary>
        /// Counts only owned tasks, and MyTaskAvailableCount is not added. A null count counts as
        /// 0.
        /// </summary>
        public int MyTaskTotalCount { get { return MyTaskOwnedCount.GetValueOrDefault(); } }
        /// <summary>
        /// Empty when the count is 0, so no "0" badge is shown. For example, 3 gives "3".
        /// </summary>
        public string MyTaskTotalCountString { get { return MyTaskTotalCount != 0 ? MyTaskTotalCount.ToString() : ""; } }
        // Determines if the team has a given team setting.
        public bool HasSetting(TeamSetting setting)
        {
            // A team with no settings has no setting turned on.
            if (!Settings.HasValue)
                return false;
            // Every bit of the setting must be set, so a setting made of several flags needs all
            // of them. For example, Settings 0b110 with setting 0b010 is true. The setting is cast
            // to int, while Settings is a long.
            return (Settings.Value & (int)setting) == (int)setting;
        }
        // Determines if the team has a given member.
        public bool HasMember(string userSid)
        {
            // Matches by Sid with an exact, case-sensitive comparison, and skips members with no
            // User. A null member list means no members.
            return Members != null && Members.Any<TeamMemberDC>(member => { return member.User != null && member.User.Sid == userSid; });
        }
        // Determines if the current user has the right to perform the given admin command.
        public bool HaveAdminRights(TeamAdminRights rights)
        {
            // Returns true if any bit of the rights overlaps, unlike HasSetting, which needs all
            // bits. For example, rights 0b011 against 0b010 is true. A null value means no rights.
            return (YourAdminRights.GetValueOrDefault() & (int)rights) != 0;
        }
        // Determines if the current user has the right to perform the given member command.
        public bool HaveMemberRights(TeamMemberRights rights)
        {
            // The same any-bit rule as HaveAdminRights. A null value means no rights.
            return (YourMemberRights.GetValueOrDefault() & (int)rights) != 0;
        }
        #endregion Support Functions
    }
}
