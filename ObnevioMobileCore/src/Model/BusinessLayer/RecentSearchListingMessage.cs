using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when a recent search was picked; searchString is its text.
    /// </summary>
    public class RecentSearchListingMessage : MvxMessage
    {
        public RecentSearchListingMessage(object sender)
            : base(sender)
        {
        }

        public string searchString { get; set; }
    }
}
