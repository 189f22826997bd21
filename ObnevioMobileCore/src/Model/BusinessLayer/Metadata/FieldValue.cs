using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
	/// <summary>
	/// Stores field value, and includes flags for field operations being performed
	/// </summary>
	public class FieldValue
	{
		/// <summary>
		/// Creates the field value
		/// </summary>
		public FieldValue()
		{
			// Value starts empty rather than null, so comparisons in FieldValueCollection.SetValue
			// see "" for a fresh slot.
			Value = string.Empty;
		}

		/// <summary>
		/// The field’s value
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Indicates if this field was changed
		/// </summary>
		public bool Changed { get; set; }

		/// <summary>
		/// Indicates if this field was removed
		/// </summary>
		public bool Removed { get; set; }

		/// <summary>
		/// Indicates if this field is new
		/// </summary>
		public bool New { get; set; }

        /// <summary>
        /// The row number of this field value
        /// </summary>
        public int RowNumber { get; set; }

        /// <summary>
        /// Creates a copy of the FieldValue
        /// </summary>
        /// <returns>Returns a copy of the FieldValue</returns>
        public FieldValue Copy()
		{
			// New and RowNumber are not copied here, so the copy gets New false and RowNumber 0;
			// use CopyExt where table rows must survive.
			return new FieldValue
			{
				Value = Value,
				Changed = Changed,
				Removed = Removed
			};
        }

        /// <summary>
        /// Creates a copy of the FieldValue including extension fields introduced in v2.0
        /// </summary>
        /// <returns>Returns a copy of the FieldValue including the extension fields: New and RowNumber</returns>
        public FieldValue CopyExt()
        {
            return new FieldValue
            {
                Value = Value,
                Changed = Changed,
                Removed = Removed,
                New = New,
                RowNumber = RowNumber
            };
        }
    }
}
