using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the signature picker closes: the signatures chosen, or Canceled.
    /// </summary>
    public class SignatureUpdateMessage : MvxMessage
    {
        public SignatureUpdateMessage(object sender)
            : base(sender)
        {
        }

        public IList<Upload.Signature> Signatures { get; set; }

        public bool Canceled { get; set; }

        public string Id { get; set; }
    }
}
