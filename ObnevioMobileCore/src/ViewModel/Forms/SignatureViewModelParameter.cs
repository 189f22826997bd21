/*
 * Plain settings for the signature view model: an id, maximum width and height, and a byte-data
 * flag.
 */
namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class SignatureViewModelParameter
    {
        public bool ReturnBytesData { get; set; }

        public string Id { get; set; }

        public int MaxWidth { get; set; }

        public int MaxHeight { get; set; }
    }
}
