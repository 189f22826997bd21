using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// The pages chosen for printing, in document order.
    /// </summary>
    public class PrintRangeDialogResult : BaseDialogResult
    {
        public List<PrintPage> SelectedPrintPages { get; set; }
    }
}
