using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// The value of a checkbox answer, as GetDataWS serializes it: the checked and unchecked
    /// option names, and the "Other" text (null unless the Other box is checked).
    /// </summary>
    public class CheckboxValue
    {
        public List<string> Checked { get; set; }

        public List<string> Unchecked { get; set; }

        public string Other { get; set; }
    }
}
