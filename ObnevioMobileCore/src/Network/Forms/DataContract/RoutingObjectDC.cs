using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// The process graph: steps are the nodes, and transitions link them by step id. Either list
    /// may be null when left out.
    /// </summary>
    [DataContract(Name = "routingObject", Namespace = "")]
    public class RoutingObjectDC
    {
        /// <summary>
        /// Gets the steps in the routing object.
        /// </summary>
        [DataMember(Name = "steps")]
        public List<StepDC> StepList { get; set; }
        /// <summary>
        /// Gets the transitions in the routing object.
        /// </summary>
        [DataMember(Name = "transitions")]
        public List<TransitionDC> TransitionList { get; set; }
    }
}
