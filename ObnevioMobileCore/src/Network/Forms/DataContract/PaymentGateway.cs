namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Default value is PayPalBraintree.
    /// </summary>
    public enum PaymentGateway : short
    {
        /// <summary>
        /// Zero is the default of the enum, so an unset gateway field reads as PayPalBraintree.
        /// </summary>
        PayPalBraintree = 0, //this is the default value
        Stripe = 1,
        AuthorizeDotNet = 2
    }
}
