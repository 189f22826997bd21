using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Asks the embedded web view to reset; HasError tells that it failed.
    /// </summary>
    public class ResetEmbeddedWebViewMessage : MvxMessage
    {
        public ResetEmbeddedWebViewMessage(object sender)
            : base(sender)
        {
        }

        public bool HasError { get; set; }
    }
}
