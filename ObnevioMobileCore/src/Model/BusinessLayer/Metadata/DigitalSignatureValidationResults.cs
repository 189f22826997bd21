/*
 * Holds the outcome of checking a digital signature, built from either of two network response
 * types or left empty by the parameterless constructor.
 */
using Obnevio.Mobile.Core.Network.Signing;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public class DigitalSignatureValidationResults
    {
        public SignatureValidity Status { get; set; }

        /// <summary>
        /// Any status other than Success reads as invalid.
        /// </summary>
        public bool IsSignatureValid { get { return Status == SignatureValidity.Success; } }

        public string ValidationMessage { get; set; }

        public string CounterSignaturesPreview { get; set; }

        public DigitalSignatureValidationResults()
        {
        }

        public DigitalSignatureValidationResults(GetSignatruesByIdResponseEntry entry)
        {
            // A boolean maps to Success or Unsuccessful; this response gives no counter-signature
            // preview, so that stays null.
            Status = entry.IsSignatureValid ? SignatureValidity.Success : SignatureValidity.Unsuccessful;
            ValidationMessage = entry.ValidationMessage;
        }

        public DigitalSignatureValidationResults(SignatureValidityClass entry)
        {
            Status = entry.Status;
            ValidationMessage = entry.ValidationMessage;
            CounterSignaturesPreview = entry.CounterSignaturesPreview;
        }
    }
}
