using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Process
    /// <summary>
    /// A process or sub-process reference. ParentId tells the two apart.
    /// </summary>
    [DataContract(Name = "process", Namespace = "")]
    public class ProcessDC
    {
        /// <summary>
        /// Gets the unique identifier of this object.
        /// </summary>
        [DataMember(Name = "id")]
        public int? Id { get; set; }
        /// <summary>
        /// Gets the name of the process.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// If not null, this is a sub process and related info is the value of this property.
        /// </summary>
        [DataMember(Name = "parentId")]
        public int? ParentId { get; set; }
        /// <summary>
        /// Gets the type of the object.
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
    #endregion
}
