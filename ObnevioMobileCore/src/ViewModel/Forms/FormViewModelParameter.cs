/*
 * Carries the values handed to a form view model as a property bag extending
 * ContentViewModelParameter, with no logic of its own. Any property left unset keeps its default,
 * so numbers read 0, strings null and flags false.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class FormViewModelParameter : ContentViewModelParameter
    {
        public String ViewModelId { get; set; }
        public FormType Type { get; set; }
        public Int32 BusinessProcessId { get; set; }
        public String FriendlyName { get; set; }
        public String StartQuery { get; set; }
        /// <summary>
        /// No Int32 identifier here is checked for range, so an explicit 0 looks the same as an
        /// unset one.
        /// </summary>
        public Int32 FormId { get; set; }
        public Int32 DraftId { get; set; }
        public String ResumeId { get; set; }
        public Int32 SubmissionId { get; set; }
        public Int32 MainInstanceId { get; set; }
        /// <summary>
        /// The Json strings are stored as raw text, and nothing here parses or validates them.
        /// </summary>
        public String MainInstacneJson { get; set; }
        public String WorkerResumeJson { get; set; }

        public String SubmissionJson { get; set; }

        public String Title { get; set; }
        public Boolean DisableDetail { get; set; }
        public Boolean IsOffline { get; set; }
        public Int32 OfflineFormId { get; set; }
        public Int32 OfflineInstanceId { get; set; }

        public String RequestBy { get; set; }

        public Boolean IsHidden { get; set; }

        public Boolean IsFromSearchResult { get; set; }

        public SimpleProcessDC PAProcess { get; set; }
        public TaskView PATask { get; set; }
        public String CachedOnlineInnerHTML { get; set; }
        public Int32 CachedOnlineFormId { get; set; }
    }
}
