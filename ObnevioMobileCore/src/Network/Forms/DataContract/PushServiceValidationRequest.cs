/*
 * Wraps a single Token string, serialized under the key Token.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    public class PushServiceValidationRequest
    {
        [DataMember]
        public string Token { get; set; }
    }
}
