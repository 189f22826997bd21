using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Transition
    /// <summary>
    /// A directed edge from SourceStepId to TargetStepId. Both are matched against StepDC.Id.
    /// </summary>
    [DataContract(Name = "transition", Namespace = "")]
    public class TransitionDC
    {
        /// <summary>
        /// Gets the process ID.
        /// </summary>
        [DataMember(Name = "processId")]
        public int ProcessId { get; set; }
        /// <summary>
        /// Gets the origin step ID.
        /// </summary>
        [DataMember(Name = "sourceStepId")]
        public int SourceStepId { get; set; }
        /// <summary>
        /// Gets the destination step ID.
        /// </summary>
        [DataMember(Name = "targetStepId")]
        public int TargetStepId { get; set; }
        /// <summary>
        /// Gets the name of the transition.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets a value indicating whether this transition is default in this process.
        /// </summary>
        [DataMember(Name = "isDefault")]
        public bool IsDefault { get; set; }
        /// <summary>
        /// Gets the JSON string of this object.
        /// </summary>
        [DataMember(Name = "definitionJson")]
        public string DefinitionJson { get; set; }
        /// <summary>
        /// Gets the UI style of the transition.
        /// </summary>
        [DataMember(Name = "styleJson")]
        public string StyleJson { get; set; }
        /// <summary>
        /// Gets the formula’s unique identifier.
        /// </summary>
        [DataMember(Name = "formulaId")]
        public Nullable<int> FormulaId { get; set; }
        /// <summary>
        /// No DataMember attribute, so these two are never serialized and keep their defaults after
        /// deserialization.
        /// </summary>
        public String CreatedBy { get; set; }
        public Nullable<DateTime> DateCreated { get; set; }
    }
    #endregion Transition
}
