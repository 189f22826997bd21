namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Signs out of the forms server, ending its cookie session. Sent while logging out, so it
    /// skips session timeout handling.
    /// </summary>
    [BaseWebService.IgnoreSessionTimeout]
    [BaseWebService.RelativePath("Account/LogOff")]
    public class FormLogOutWS : StringWebService
    {
        public override bool IsFormsApiCall => true;

        /// <summary>
        /// The reply is the sign-in page and is kept as text.
        /// </summary>
        public override bool ExpectTextResponse => true;

        /// <summary>
        /// Left empty: a logout must not be cancelled by the logout message it takes part in.
        /// </summary>
        protected override void SubscribeMessage()
        {
        }

        protected override void UnsubscribeMessage()
        {
        }
    }
}
