/*
 * Picker modes, each tagged with a ResourceName attribute naming its string resource.
 */
using System;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum DateTimePickerType
    {
        [ResourceName("DateTimePicker_Time")]
        Time,
        [ResourceName("DateTimePicker_Date")]
        Date,
        [ResourceName("DateTimePicker_DateTime")]
        DateTime
    }
}
