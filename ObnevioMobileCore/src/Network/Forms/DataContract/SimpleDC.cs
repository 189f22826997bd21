using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Simple
    /// <summary>
    /// General wrapper for an endpoint that returns one integer and/or one string.
    /// </summary>
    [DataContract(Name = "simple", Namespace = "")]
    public class SimpleDC
    {
        /// <summary>
        /// Gets an integer.
        /// </summary>
        [DataMember(Name = "int")]
        public int Int { get; set; }
        /// <summary>
        /// Gets a string.
        /// </summary>
        [DataMember(Name = "string")]
        public string String { get; set; }
    }
    #endregion
}
