/*
 * Carries one task event: the serialized event name, current and previous FormsTask, actor and
 * comment, plus Title and Text derived from Task.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Base
    [DataContract]
    public class FormsTaskParameters
    {
        [DataMember]
        public string Event { get; set; }
        [DataMember]
        public FormsTask Task { get; set; }
        [DataMember]
        public FormsTask PreviousTask { get; set; }
        [DataMember]
        public FormsUser Actor { get; set; }
        [DataMember]
        public string Comment { get; set; }
        /// <summary>
        /// Title and Text read Task without a null check, so Task must be set before either is
        /// read.
        /// </summary>
        public string Title { get { return Task.StepName; } }
        public string Text { get { return Task.InstanceName; } }
    }
    #endregion Base
}
