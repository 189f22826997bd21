/*
 * Turns payment enums into display text and currency objects, and defines the payment history
 * record that SubmissionDC exposes as PaymentHistory. Both ToFriendlyString overloads switch on an
 * enum value and return a localized string from Strings, falling back to an empty string for any
 * value they do not list. ToCurrencyObject resolves IFormManager from the MvvmCross IoC container
 * on each call and looks the currency up by its integer value. Every PaymentHistoryDC member is
 * nullable, so a missing value can be told apart from zero or a default enum member.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Enum Extension
    /// <summary>
    /// UI related enum properties goes here
    /// </summary>
    public static class PaymentEnumExtensions
    {
        /// <summary>
        /// Unlisted values, including an integer cast to PaymentGateway that matches no member,
        /// give an empty string instead of an exception, so callers should treat an empty result as
        /// unknown.
        /// </summary>
        public static string ToFriendlyString(this PaymentGateway gateway)
        {
            switch (gateway)
            {
                case PaymentGateway.PayPalBraintree:
                    return Strings.UI_PAYMENT_GATEWAY_PAYPAL;
                case PaymentGateway.Stripe:
                    return Strings.UI_PAYMENT_GATEWAY_STRIPE;
                case PaymentGateway.AuthorizeDotNet:
                    return Strings.UI_PAYMENT_GATEWAY_AUTHORIZEDOTNET;
                default:
                    return "";
            }
        }
        #region Transaction statuses
        /// <summary>
        /// Statuses from AUTHORIZED to SUBMITTED_FOR_SETTLEMENT map to UI_PAYMENT_ keys; the group
        /// below maps to UI_ERR_PAYMENT_ keys.
        /// </summary>
        public static string ToFriendlyString(this PaymentTransactionStatus status)
        {
            switch (status)
            {
                case PaymentTransactionStatus.AUTHORIZED:
                    return Strings.UI_PAYMENT_AUTHORIZED;
                case PaymentTransactionStatus.AUTHORIZING:
                    return Strings.UI_PAYMENT_AUTHORIZING;
                case PaymentTransactionStatus.SETTLED:
                    return Strings.UI_PAYMENT_SETTLED;
                case PaymentTransactionStatus.SETTLING:
                    return Strings.UI_PAYMENT_SETTLING;
                case PaymentTransactionStatus.SETTLEMENT_CONFIRMED:
                    return Strings.UI_PAYMENT_SETTLEMENT_CONFIRMED;
                case PaymentTransactionStatus.SETTLEMENT_PENDING:
                    return Strings.UI_PAYMENT_SETTLEMENT_PENDING;
                case PaymentTransactionStatus.SUBMITTED_FOR_SETTLEMENT:
                    return Strings.UI_PAYMENT_SUBMITTED_FOR_SETTLEMENT;

                // Expired, failed, rejected, declined, unrecognized and voided statuses use error
                // keys; FREE_PAYMENT, at the end, maps to a non-error key.
                case PaymentTransactionStatus.AUTHORIZATION_EXPIRED:
                    return Strings.UI_ERR_PAYMENT_AUTHORIZATION_EXPIRED;
                case PaymentTransactionStatus.FAILED:
                    return Strings.UI_ERR_PAYMENT_FAILED;
                case PaymentTransactionStatus.GATEWAY_REJECTED:
                    return Strings.UI_ERR_PAYMENT_GATEWAY_REJECTED;
                case PaymentTransactionStatus.PROCESSOR_DECLINED:
                    return Strings.UI_ERR_PAYMENT_PROCESSOR_DECLINED;
                case PaymentTransactionStatus.SETTLEMENT_DECLINED:
                    return Strings.UI_ERR_PAYMENT_SETTLEMENT_DECLINED;
                case PaymentTransactionStatus.UNRECOGNIZED:
                    return Strings.UI_ERR_PAYMENT_UNRECOGNIZED;
                case PaymentTransactionStatus.VOIDED:
                    return Strings.UI_ERR_PAYMENT_VOIDED;
                case PaymentTransactionStatus.FREE_PAYMENT:
                    return Strings.UI_PAYMENT_FREEPAYMENT;
                default:
                    return "";
            }
        }
        #endregion Transaction statuses
        /// <summary>
        /// IFormManager is resolved on every call, so it must be registered in the container before
        /// the first call.
        /// </summary>
        public static FormsCurrency ToCurrencyObject(this PaymentCurrency paymentCurrency)
        {
            var fm = Mvx.IoCProvider.Resolve<IFormManager>();
            // The enum is cast to int as the dictionary key: a currency whose underlying value is
            // 5 is looked up under key 5, and a missing key returns null instead of throwing
            // KeyNotFoundException.
            if (fm.FormsCurrencies.ContainsKey((int)paymentCurrency))
            {
                return fm.FormsCurrencies[(int)paymentCurrency];
            }
            return null;
        }
    }
    #endregion Enum Extension

    /// <summary>
    /// Server send this in the paymentHistory property in the resume object
    /// </summary>
    public class PaymentHistoryDC
    {
        [DataMember(Name = "paymentGateway")]
        public PaymentGateway? PaymentGateway { get; set; }
        [DataMember(Name = "transactionId")]
        public string TransactionId { get; set; }
        /// <summary>
        /// Once it has a value, TransactionStatus can be turned into display text with
        /// ToFriendlyString.
        /// </summary>
        [DataMember(Name = "transactionStatus")]
        public PaymentTransactionStatus? TransactionStatus { get; set; }
        /// <summary>
        /// Pass Currency.Value to ToCurrencyObject only after checking HasValue.
        /// </summary>
        [DataMember(Name = "currency")]
        public PaymentCurrency? Currency { get; set; }
        [DataMember(Name = "price")]
        public decimal? Price { get; set; }
        [DataMember(Name = "merchantId")]
        public string MerchantId { get; set; }
    }
}
