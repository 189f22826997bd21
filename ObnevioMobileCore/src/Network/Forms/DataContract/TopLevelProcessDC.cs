using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Top Level Process
    /// <summary>
    /// Same contract name "process" as ProcessDC, but this type holds the full top-level process
    /// graph. Every member has EmitDefaultValue false.
    /// </summary>
    [DataContract(Name = "process", Namespace = "")]
    public class TopLevelProcessDC
    {
        /// <summary>
        /// Gets the unique identifier of this object.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int? Id { get; set; }
        /// <summary>
        /// Gets the name of the process.
        /// </summary>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }
        /// <summary>
        /// Gets the process start modes.
        /// </summary>
        [DataMember(Name = "startModes", EmitDefaultValue = false)]
        public List<ProcessStartMode> StartModeList { get; set; }
        /// <summary>
        /// Gets the routing object.
        /// </summary>
        [DataMember(Name = "routingObjects", EmitDefaultValue = false)]
        public RoutingObjectDC RoutingObjectList { get; set; }
        /// <summary>
        /// Gets the sub processes.
        /// </summary>
        [DataMember(Name = "subProcesses", EmitDefaultValue = false)]
        public List<ProcessDC> SubProcessDCList { get; set; }
        /// <summary>
        /// Gets the forms.
        /// </summary>
        [DataMember(Name = "forms", EmitDefaultValue = false)]
        public List<FormDC> FormDCList { get; set; }
        /// <summary>
        /// Gets the attributes.
        /// </summary>
        [DataMember(Name = "attributes", EmitDefaultValue = false)]
        public List<AttributeDC> AttributeDCList { get; set; }
        /// <summary>
        /// Gets the custom title.
        /// </summary>
        [DataMember(Name = "customized_title", EmitDefaultValue = false)]
        public string CustomTitle { get; set; }
        /// <summary>
        /// Gets the timezone setting.
        /// </summary>
        [DataMember(Name = "tz_setting", EmitDefaultValue = false)]
        public string TimeZone { get; set; }
    }
    #endregion Top Level Process
}
