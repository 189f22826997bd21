using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the metadata view to choose a template for an entry.
    /// </summary>
    public class ChooseTemplatesMessage : MvxMessage
    {
        public ChooseTemplatesMessage(object sender)
            : base(sender)
        {
        }

        public int SelectedEntryId { get; set; }
    }
}
