using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form
{
    /// <summary>
    /// A currency value from the Forms server
    /// </summary>
    [DataContract]
    public class FormsCurrency
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        [DataMember(Name = "code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The identifier.</value>
        [DataMember(Name = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form.FormsCurrency"/> in brain tree.
        /// </summary>
        /// <value><c>true</c> if in brain tree; otherwise, <c>false</c>.</value>
        [DataMember(Name = "inBrainTree")]
        public bool InBrainTree { get; set; }

        /// <summary>
        /// Gets or sets the currency.
        /// </summary>
        /// <value>The currency.</value>
        [DataMember(Name = "currency")]
        public string Currency { get; set; }

        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        /// <value>The symbol.</value>
        [DataMember(Name = "symbol")]
        public string Symbol { get; set; }

        /// <summary>
        /// Minor unit used to display currency values
        /// </summary>
        [DataMember(Name = "mu")]
        public int MinorUnit { get; set; } = 2;

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text => BaseApp.GetString("CUR_" + Code.ToUpper(), Currency);
    }
}
