/*
 * Navigation parameter carrying one entry id for the digital signature view.
 */
namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class DigitalSignatureViewModelRequestParameter : ContentViewModelParameter
    {
        public int EntryId { get; set; }
    }
}
