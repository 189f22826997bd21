using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the metadata view to add or remove fields of an entry.
    /// </summary>
    public class AddRemoveFieldsMessage : MvxMessage
    {
        public AddRemoveFieldsMessage(object sender)
            : base(sender)
        {
        }

        public int SelectedEntryId { get; set; }
    }
}
