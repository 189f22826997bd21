/*
 * One OCR word with its text and a Rectangle from the dialog namespace.
 */
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.Util
{
    public interface IOcrWord
    {
        Rectangle BoundingRect { get; }
        string Text { get; }
    }
}
