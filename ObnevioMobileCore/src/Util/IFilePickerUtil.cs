/*
 * Opens a file picker; the done action receives a FilePickerInfo.
 */
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IFilePickerUtil
    {
        Task OpenFilePicker(Action<FilePickerInfo> doneaction);
    }
}
