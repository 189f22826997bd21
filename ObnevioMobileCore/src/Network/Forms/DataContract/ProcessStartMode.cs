using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Process Start Mode
    /// <summary>
    /// One way to start a process, with an optional thumbnail.
    /// </summary>
    [DataContract(Name = "startMode", Namespace = "")]
    public class ProcessStartMode
    {
        /// <summary>
        /// Gets the start mode.
        /// </summary>
        [DataMember(Name = "mode")]
        public string Mode { get; set; }
        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        [DataMember(Name = "thumbnail")]
        public string Thumbnail { get; set; }
    }
    #endregion Process Start Mode
}
