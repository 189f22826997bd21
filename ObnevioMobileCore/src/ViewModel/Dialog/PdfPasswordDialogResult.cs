namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// SetPassword tells whether the user gave a password for the PDF; without one the import
    /// goes on without reading the PDF.
    /// </summary>
    public class PdfPasswordDialogResult : BaseDialogResult
    {
        public bool SetPassword { get; set; }

        public string Password { get; set; }
    }
}
