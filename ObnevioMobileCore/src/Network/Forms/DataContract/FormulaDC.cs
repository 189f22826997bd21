/*
 * Holds one formula entry: the expression text, its parsed form, an optional order, the populated
 * field, lists of integers for trigger fields and dataset operands, an error type and a read-only
 * flag.
 */
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract(Namespace = "", Name = "formula")]
    public class FormulaDC
    {
        /// <summary>
        /// Order values 0 to 7 make the serialized member order match the declaration order rather
        /// than the default alphabetical order.
        /// </summary>
        [DataMember(Order = 0, Name = "expression")]
        public string Expression { get; set; }

        [DataMember(Order = 1, Name = "parsedExpression")]
        public string ParsedExpression { get; set; }

        [DataMember(Order = 2, Name = "order")]
        public int? Order { get; set; }

        [DataMember(Order = 3, Name = "triggerFields")]
        public System.Collections.Generic.List<int> TriggerFields { get; set; }

        [DataMember(Order = 4, Name = "populatedField")]
        public int PopulatedField { get; set; }

        [DataMember(Order = 5, Name = "datasetOperands")]
        public System.Collections.Generic.List<int> DatasetOperands { get; set; }

        [DataMember(Order = 6, Name = "errorType")]
        public string ErrorType { get; set; }

        [DataMember(Order = 7, Name = "disableOnReadonly")]
        public bool DisableOnReadonly { get; set; }
    }
}
