using System;
using Android.Content;
using Obnevio.Mobile.Core.Util;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.ViewModel;

namespace Obnevio.Mobile.Droid.Util
{
    public class FilePickerUtil : Obnevio.Mobile.Droid.View.Base.BaseFragment, IFilePickerUtil
    {
        public async Task OpenFilePicker(Action<FilePickerInfo> doneaction)
        {
            // Awaiting an already-completed task, so the method finishes synchronously.
            await Task.FromResult<object>(null);
        }
    }
}
