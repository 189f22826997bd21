/*
 * Holds the outcome of one item in a bulk action: the resume id it concerns, whether it succeeded,
 * and an error message and error code.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    public class BulkActionResultDC
    {

        [DataMember(Name = "resumeId")]
        public string ResumeId { get; set; }

        [DataMember(Name = "isSuccess")]
        public bool IsSuccess { get; set; }

        [DataMember(Name = "ErrorMessage")]
        public string ErrorMessage { get; set; }

        [DataMember(Name = "ErrorCode")]
        public string ErrorCode { get; set; }
    }
}
