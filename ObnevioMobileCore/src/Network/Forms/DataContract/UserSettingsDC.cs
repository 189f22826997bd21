using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// This is RWS data structure of the user setting. This data class is used to apply and retrieve the user settings 
    /// from the server. The setting are from WebAccess user setting page. even though this is mobile application, as long as this
    /// is WebAccess ownded user, they will share the same user settings on server. 
    /// </summary>
    [DataContract(Name = "userSettings")]
    public class UserSettingsDC
    {
        /// <summary>
        /// Fields here map to the server's user settings, so renaming a DataMember name changes
        /// what is read and written on the server.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "alias")]
        public string Alias { get; set; }
        /// <summary>
        /// Carries a password string, so instances should not be logged or persisted as they are.
        /// </summary>
        [DataMember(Name = "password")]
        public string Password { get; set; }
        [DataMember(Name = "timezone")]
        public string Timezone { get; set; }
        [DataMember(Name = "email")]
        public string Email { get; set; }
        [DataMember(Name = "avatarOriginal")]
        public string AvatarOriginal { get; set; }
        [DataMember(Name = "sid")]
        public string Sid { get; set; }
    }
}
