/*
 * Event data for a picker click, carrying the field id, index id and field's value.
 */
using System;

namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class PickerClickEventArgs : EventArgs
    {
        public int FieldId { get; set; }

        public int IndexId { get; set; }

        public string FieldValue { get; set; }

        public PickerClickEventArgs(int fieldId, int indexId, string value)
        {
            FieldId = fieldId;
            IndexId = indexId;
            FieldValue = value;
        }
    }
}
