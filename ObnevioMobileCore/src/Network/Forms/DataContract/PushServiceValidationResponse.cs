/*
 * Holds a Token, a Sid and a ClientType, each serialized under its property name.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    public class PushServiceValidationResponse
    {
        [DataMember]
        public string Token { get; set; }

        [DataMember]
        public string Sid { get; set; }

        [DataMember]
        public ClientType ClientType { get; set; }
    }
}
