// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Messenger.MvxMessage (namespace MvvmCross.Plugin.Messenger).
using System;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Base of every message sent through IMvxMessenger; it names its sender.
    /// </summary>
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; private set; }
    }
}
