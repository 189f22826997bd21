using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// The "setting" object of a form.
    /// </summary>
    [DataContract(Namespace = "", Name = "setting")]
    public class FormSettingsDC
    {
    }
}
