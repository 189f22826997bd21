/*
 * Lets the user choose a contiguous run of document pages to print, either all pages or a from/to
 * span. The constructor sorts the pages by page number. MinIndex and MaxIndex are indices into
 * that sorted list, and each setter pulls the other bound along so that MinIndex never exceeds
 * MaxIndex. The AllPagesSelected and PageRangeSelected radio flags are kept opposite, and
 * CheckChoice switches them whenever the span starts or stops covering the whole list. OK copies
 * the inclusive slice between the two indices into the result.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Resources;
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// View model for print range dialog
    /// </summary>
    public class PrintRangeDialogViewModel : BaseDialogViewModel<PrintRangeDialogResult>
    {
        /// <summary>
        /// Get the pages of the document 
        /// </summary>
        public List<PrintPage> PrintPages { get; private set; }

        /// <summary>
        /// Holds page ids as strings, in the same sorted order as PrintPages, so a picker position
        /// is also an index into PrintPages.
        /// </summary>
        public List<string> PickerValues { get; set; }
        /// <summary>
        /// Builds a new list of page-number strings on each read, index-aligned with PrintPages.
        /// </summary>
        public List<string> PageNumbers
        {
            get
            {
                if (PrintPages == null)
                {
                    return null;
                }
                return PrintPages.Select(page => page.PageNum.ToString()).ToList();
            }
        }

        public bool OnlySinglePageAvailable
        {
            get
            {
                return PrintPages == null || PrintPages.Count == 1;
            }
        }

        private int _minIndex;
        /// <summary>
        /// Get or set the minimum index of the selected print range
        /// </summary>
        public int MinIndex
        {
            get { return _minIndex; }
            set
            {
                _minIndex = value;
                RaisePropertyChanged(() => MinIndex);
                // Moving the lower bound past the upper bound drags the upper bound along. For
                // example, with min 1 and max 3, setting min to 5 also sets max to 5. MaxIndex is
                // raised because its field changed behind its setter.
                if (_minIndex > _maxIndex)
                {
                    _maxIndex = _minIndex;
                    RaisePropertyChanged(() => MaxIndex);
                }
                RaisePropertyChanged(() => PageRangeTitle);
                // Re-evaluates the radio choice, since the new span may now cover every page or no
                // longer do so.
                CheckChoice();
            }
        }

        private int _maxIndex;
        /// <summary>
        /// Get or set the maximum index of the print range
        /// </summary>
        public int MaxIndex
        {
            get { return _maxIndex; }
            set
            {
                _maxIndex = value;
                RaisePropertyChanged(() => MaxIndex);
                // This mirrors MinIndex. For example, with min 4, setting max to 2 also sets min
                // to 2.
                if (_minIndex > _maxIndex)
                {
                    _minIndex = _maxIndex;
                    RaisePropertyChanged(() => MinIndex);
                }
                RaisePropertyChanged(() => PageRangeTitle);
                CheckChoice();
            }

        }

        /// <summary>
        /// Get the title correspond to all page option
        /// </summary>
        public string AllPageTitle
        {
            get { return Strings.UI_RANGE_ALL_PAGES; }
        }

        /// <summary>
        /// Get the title correspond to page range option
        /// </summary>
        public string PageRangeTitle
        {
            get
            {
                // Both indices must be valid positions in PrintPages. Equal indices use the
                // single-page format, and otherwise both page numbers are shown.
                if (_minIndex == _maxIndex)
                {
                    return string.Format(Strings.UI_RANGE_PAGE_FORMATTER, PrintPages[_minIndex].PageNum);
                }
                else
                {
                    return string.Format(Strings.UI_RANGE_PAGE_RANGE_FORMATTER, PrintPages[_minIndex].PageNum, PrintPages[_maxIndex].PageNum);
                }
            }
        }

        /// <summary>
        /// Get the title for pages option
        /// </summary>
        public string PagesString
        {
            get { return Strings.UI_PAGES; }
        }

        private bool _allPagesSelected;
        /// <summary>
        /// Get or set whether all pages option has been selected
        /// </summary>
        public bool AllPagesSelected
        {
            get { return _allPagesSelected; }
            set
            {
                _allPagesSelected = value;
                // The fields are written directly so that the half-updated span (min reset, max
                // not yet) never reaches CheckChoice, which would flip the radio back to page
                // range. Clearing the flag leaves the span unchanged.
                if (_allPagesSelected)
                {
                    _minIndex = 0;
                    _maxIndex = PrintPages.Count - 1;
                    RaisePropertyChanged(() => MinIndex);
                    RaisePropertyChanged(() => MaxIndex);
                    RaisePropertyChanged(() => PageRangeTitle);
                }
                _pageRangeSelected = !_allPagesSelected;
                RaiseRadioButtonInOrder();
            }
        }

        private bool _pageRangeSelected;
        /// <summary>
        /// Get or set whether the page range option has been selected
        /// </summary>
        public bool PageRangeSelected
        {
            get { return _pageRangeSelected; }
            set
            {
                _pageRangeSelected = value;
                _allPagesSelected = !_pageRangeSelected;
                RaiseRadioButtonInOrder();
            }

        }

        public string PageRangeNote
        {
            get
            {
                return Strings.UI_RANGE_NOTE;
            }
        }

        public string To
        {
            get
            {
                return Strings.UI_TO;
            }
        }

        public PrintRangeDialogViewModel(IEnumerable<PrintPage> pages)
        {
            Title = Strings.UI_RANGE_PAGE_RANGE;
            // Sorting by PageNum makes index order match page order, which the contiguous GetRange
            // in OK relies on.
            PrintPages = pages.OrderBy(p => p.PageNum).ToList();
            PickerValues = PrintPages.Select(p => p.PageId.ToString()).ToList();
            // The dialog starts with the full span selected, so pages should hold at least one
            // entry for the indices to be valid.
            AllPagesSelected = true;
        }

        protected void CheckChoice()
        {
            // For example, with five pages, min 0 and max 4 count as all pages, while min 0 and
            // max 3 switch the choice to page range.
            var allPageMinimumRequirement = _minIndex == 0 && _maxIndex == PrintPages.Count - 1;
            if (allPageMinimumRequirement != _allPagesSelected)
            {
                _allPagesSelected = allPageMinimumRequirement;
                _pageRangeSelected = !_allPagesSelected;
                RaiseRadioButtonInOrder();
            }
        }

        protected void RaiseRadioButtonInOrder()
        {
            // The flag that has just turned off is raised first and the one that turned on is
            // raised last, whichever of the two it is.
            if (_allPagesSelected)
            {
                RaisePropertyChanged(() => PageRangeSelected);
                RaisePropertyChanged(() => AllPagesSelected);
            }
            else
            {
                RaisePropertyChanged(() => AllPagesSelected);
                RaisePropertyChanged(() => PageRangeSelected);
            }
        }

        protected override void OK()
        {
            // The count is inclusive. For example, min 1 and max 3 give GetRange(1, 3), which
            // returns the pages at indices 1, 2 and 3.
            Result = new PrintRangeDialogResult
            {
                SelectedPrintPages = PrintPages.GetRange(_minIndex, _maxIndex - _minIndex + 1)
            };
            base.OK();
        }
    }
}
