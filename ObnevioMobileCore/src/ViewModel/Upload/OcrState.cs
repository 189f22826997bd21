/*
 * Upload OCR mode: None, Local or Server.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public enum OcrState
    {
        None,
        Local,
        Server
    }
}
