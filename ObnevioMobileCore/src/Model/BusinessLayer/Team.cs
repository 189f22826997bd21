using System;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A workflow team as a listing row. A team comes from the forms server (FormTeamDC) or from
    /// the process automation service (PATeamDC); only one of the two is set, and the common
    /// information is read from whichever is. Two teams are equal when they are the same team of
    /// the same service.
    /// </summary>
    public class Team : UpdatableObject
    {
        public TeamDC FormTeamDC { get; set; }

        public SimpleTeamDC PATeamDC { get; set; }

        public string Name
        {
            get { return FormTeamDC != null ? FormTeamDC.Name : PATeamDC?.Name; }
        }

        /// <summary>
        /// Id of a forms server team; null for a process automation team.
        /// </summary>
        public int? Id
        {
            get { return FormTeamDC?.Id; }
        }

        /// <summary>
        /// The team's id as a Guid, by which the reassign screen's team picker finds the row picked:
        /// a process automation team's own, a forms server team's id in its first four bytes.
        /// </summary>
        public Guid Guid
        {
            get { return PATeamDC?.Id ?? new Guid(FormTeamDC?.Id ?? 0, 0, 0, new byte[8]); }
        }

        public int? MyTaskOwnedCount
        {
            get { return FormTeamDC != null ? FormTeamDC.MyTaskOwnedCount : PATeamDC?.MyTaskOwnedCount; }
        }

        public int? MyTaskAvailableCount
        {
            get { return FormTeamDC != null ? FormTeamDC.MyTaskAvailableCount : PATeamDC?.MyTaskAvailableCount; }
        }

        /// <summary>
        /// Whether the user with this sid is a member of the (forms server) team.
        /// </summary>
        public bool HasMember(string sid)
        {
            return FormTeamDC != null && FormTeamDC.HasMember(sid);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Team;
            if (other == null)
            {
                return false;
            }
            if (FormTeamDC != null || other.FormTeamDC != null)
            {
                return FormTeamDC != null && other.FormTeamDC != null && FormTeamDC.Id == other.FormTeamDC.Id;
            }
            if (PATeamDC != null || other.PATeamDC != null)
            {
                return PATeamDC != null && other.PATeamDC != null && PATeamDC.Id == other.PATeamDC.Id;
            }
            return true;
        }

        public override int GetHashCode()
        {
            if (FormTeamDC != null)
            {
                return FormTeamDC.Id.GetHashCode();
            }
            return PATeamDC != null ? PATeamDC.Id.GetHashCode() : 0;
        }

        public static bool operator ==(Team left, Team right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }
            return left.Equals(right);
        }

        public static bool operator !=(Team left, Team right)
        {
            return !(left == right);
        }
    }
}
