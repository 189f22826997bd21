/*
 * Wraps an encrypted payload as one string under the key "data".
 */
using System.Runtime.Serialization;
namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract()]
    public class EncryptedDC
    {
        [DataMember(Name = "data")]
        public string Data { get; set; }
    }
}
