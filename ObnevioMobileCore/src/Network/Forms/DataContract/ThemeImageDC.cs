/*
 * Theme image data for a form: the logo text and logo name default to empty strings, and the
 * nullable id, logoId and isInternal are left out of the output when null.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract()]
    public class ThemeImageDC
    {
        [DataMember(Name = "logo")]
        public string logo { get; set; } = "";

        //no emit when null
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int? id { get; set; }

        [DataMember(Name = "logoName")]
        public string logoName { get; set; } = "";

        //no emit when null
        [DataMember(Name = "logoId", EmitDefaultValue = false)]
        public string logoId { get; set; }

        //no emit when null
        [DataMember(Name = "isInternal", EmitDefaultValue = false)]
        public bool? isInternal { get; set; }
    }
}
