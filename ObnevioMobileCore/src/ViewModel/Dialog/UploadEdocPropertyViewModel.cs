/*
 * Dialog for choosing text extraction and document generation options for an upload. The PDF and
 * Office counts passed in through EdocNumbers drive the note labels and section visibility. The
 * checkboxes read and write Result directly; the constructor creates Result with every flag false,
 * so it is never null when bound.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Plain counts supplied by the caller; a count of zero hides the matching option.
    /// </summary>
    public class EdocNumbers
    {
        public int PDF_number;
        public int Office_number;
        public EdocNumbers()
        {

        }
    }
    /// <summary>
    /// Each flag is set through one checkbox property of the dialog below.
    /// </summary>
    public class UploadEdocResult : BaseDialogResult
    {
        public bool text_pdf;
        public bool text_office;
        public bool lfdocument_pdf;
        public UploadEdocResult()
        {

        }
    }
    public class UploadEdocPropertyViewModel : BaseDialogViewModel<UploadEdocResult>
    {
        private EdocNumbers Property;

        public UploadEdocPropertyViewModel(EdocNumbers setup)
        {
            Property = setup;
            Title = Strings.UI_UPLOAD_EDOC;

            // Created up front so the checkbox getters have a result to read before any toggle.
            Result = new UploadEdocResult()
            {
                text_pdf = false,
                text_office = false,
                lfdocument_pdf = false
            };
        }

        public string PDF_Note
        {
            // E.g. a PDF_number of 3 gives "3", a space, then the UI_PDF_NOTE text.
            get { return Property.PDF_number.ToString() + " " + Strings.UI_PDF_NOTE; }
        }
        public string Office_Note
        {
            get { return Property.Office_number.ToString() + " " + Strings.UI_OFFICE_NOTE; }
        }
        public string Briefcase_Note
        {
            get { return Strings.UI_BF_NOTE; }
        }

        public string Extract_Text
        {
            get { return Strings.UI_EXTRACT_TEXT; }
        }
        public string LFDocument
        {
            get { return Strings.UI_GENERATE_LFDOCUMENT; }
        }
        /// <summary>
        /// There is no backing field, so the returned result holds the last toggled state.
        /// </summary>
        public bool Checkbox_PDF_Text
        {
            get { return Result.text_pdf; }
            set
            {
                Result.text_pdf = value;
                RaisePropertyChanged(() => Checkbox_PDF_Text);
            }
        }
        public bool Checkbox_Office_Text
        {
            get { return Result.text_office; }
            set
            {
                Result.text_office = value;
                RaisePropertyChanged(() => Checkbox_Office_Text);
            }
        }
        public bool Checkbox_LFDocument
        {
            get { return Result.lfdocument_pdf; }
            set
            {
                Result.lfdocument_pdf = value;
                RaisePropertyChanged(() => Checkbox_LFDocument);
            }
        }
        public bool Show_PDF
        {
            get
            {
                // Only a positive count shows the section; zero or a negative count hides it.
                return Property.PDF_number > 0;
            }
        }

        public bool Show_Office
        {
            get
            {
                return Property.Office_number > 0;
            }
        }
    }
}
