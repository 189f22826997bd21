namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Every value is pinned explicitly and stored as a short. Members marked SendFormPayment only
    /// appear on that path.
    /// </summary>
    public enum PaymentTransactionStatus : short
    {
        AUTHORIZED = 0,
        AUTHORIZING = 1,
        SETTLED = 2,
        SETTLING = 3,
        // Used for SendFormPayment only
        SETTLEMENT_CONFIRMED = 4,
        // Used for SendFormPayment only
        SETTLEMENT_PENDING = 5,
        SUBMITTED_FOR_SETTLEMENT = 6,
        AUTHORIZATION_EXPIRED = 7,
        FAILED = 8,
        GATEWAY_REJECTED = 9,
        PROCESSOR_DECLINED = 10,
        /// <summary>
        /// Used for SendFormPayment only.
        /// </summary>
        SETTLEMENT_DECLINED = 11,
        /// <summary>
        /// Covers a status that matches no other member.
        /// </summary>
        UNRECOGNIZED = 12,
        VOIDED = 13,
        /// <summary>
        /// Marks a transaction with nothing to charge.
        /// </summary>
        FREE_PAYMENT = 14,
    }
}
