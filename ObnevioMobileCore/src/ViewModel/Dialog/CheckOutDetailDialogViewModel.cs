/*
 * Shows check-out details for a document (name, location, date and owner) with localized captions,
 * and returns Comment when OK is pressed. Every text field starts as an empty string, so bindings
 * see null only if a caller assigns one.
 */
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class CheckOutDetailDialogViewModelResult : BaseDialogResult
    {
        public string Comment { get; set; }
    }

    public class CheckOutDetailDialogViewModel : BaseDialogViewModel<CheckOutDetailDialogViewModelResult>
    {
        public string DocumentName { get; set; } = "";
        public string Location { get; set; } = "";
        public string Date { get; set; } = "";
        public string Owner { get; set; } = "";
        public string Comment { get; set; } = "";
        public CheckOutDetailDialogViewModel()
        {
            Title = Resources.Strings.UI_CHECKOUTDETAIL;
        }

        public string DocumentString
        {
            get
            {
                return Resources.Strings.UI_CHECKOUTDOCUMENTNAME;
            }
        }
        public string LocationString
        {
            get
            {
                return Resources.Strings.UI_LOCATION;
            }
        }
        public string DateString
        {
            get
            {
                return Resources.Strings.UI_DATECHECKOUT;
            }
        }
        public string OwnerString
        {
            get
            {
                return Resources.Strings.UI_CHECKEDOUTBY;
            }
        }
        public string CommentString
        {
            get
            {
                return Resources.Strings.UI_COMMENT;
            }
        }

        public bool Show
        {
            get
            {
                // The location row shows only when Location is non-empty; it defaults to an empty
                // string, so the row stays hidden until Location is set.
                return !string.IsNullOrEmpty(Location);
            }
        }
        public bool IsOwner { get; set; }
        protected override void OK()
        {
            // Always builds a new result holding the current Comment, replacing any preset Result.
            Result = new CheckOutDetailDialogViewModelResult
            {
                Comment = Comment
            };
            base.OK();
        }
    }
}
