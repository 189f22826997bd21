using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when a saved search was picked; searchString is its name.
    /// </summary>
    public class SavedSearchListingMessage : MvxMessage
    {
        public SavedSearchListingMessage(object sender)
            : base(sender)
        {
        }

        public string searchString { get; set; }
    }
}
