using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// A role a team defines, which members can be assigned to. Every field is optional.
    /// </summary>
    [DataContract(Name = "teamRole", Namespace = "")]
    public class TeamRoleDC
    {
        /// <summary>
        /// Gets the unique identifier of this team role.
        /// </summary>
        [DataMember(Name = "id")]
        public Nullable<int> Id { get; set; }
        /// <summary>
        /// Gets the unique identifier of the team to which the role belongs.
        /// </summary>
        [DataMember(Name = "teamId")]
        public Nullable<int> TeamId { get; set; }
        /// <summary>
        /// Gets the name of this team role.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets the description of this team role.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
