using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Names the business process whose tasks GetTasksByBPID reads.
    /// </summary>
    [DataContract(Namespace = "")]
    public class TasksByBPIDParams
    {
    }
}
