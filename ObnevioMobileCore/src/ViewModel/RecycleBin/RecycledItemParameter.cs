/*
 * Holds the details of one recycled entry, passed through navigation to the properties view, which
 * converts them to display strings.
 */
using System;

namespace Obnevio.Mobile.Core.ViewModel.RecycleBin
{
    public class RecycledItemParameter : ContentViewModelParameter
    {
        public string Name { get; set; }
        public int EntryId { get; set; }
        public string OriginalLocation { get; set; }
        public string Type { get; set; }
        public int PageCount { get; set; }
        public DateTime DeletedTime { get; set; }
        public DateTime CreatedTime { get; set; }
    }
}
