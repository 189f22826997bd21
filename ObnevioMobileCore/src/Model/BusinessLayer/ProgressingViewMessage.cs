using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Operation;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Tells the sign-in view that a sign-in web service started or ended, so it can show progress
    /// and cancel the service in flight.
    /// </summary>
    public class ProgressingViewMessage : MvxMessage
    {
        public enum ProgressAction
        {
            StartProgress,
            EndProgress
        }

        public ProgressingViewMessage(object sender)
            : base(sender)
        {
        }

        public ProgressAction action { get; set; }

        public IWebService InflightWebService { get; set; }

        public LogInOperation logInOperation { get; set; }
    }
}
