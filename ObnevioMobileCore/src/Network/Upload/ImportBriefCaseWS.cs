/*
 * Carries briefcase import metadata between the server and a template picker, and uploads a
 * briefcase file. BCContextResponse adds a BriefcaseTemplateConfigureInfoList to the import
 * context reply. That list gathers BriefcaseTemplateConfigureInfo items through Add and exposes
 * them only after MakeBriefcaseInfoList copies them into BriefcaseInfo. Each item raises change
 * notices for its bindable flags, and its SelectCommand lets the user pick a name from
 * validTemplateNames. ImportBriefCaseWS sends the file at UploadFilePath as an upload request.
 */
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Response for ImportContextWS
    /// </summary>
    public class BCContextResponse : ImportContextResponse
    {
        /// <summary>
        /// Represents the metadata on briefcase
        /// </summary>
        public BriefcaseTemplateConfigureInfoList Metadata { get; set; }
    }

    public class BriefcaseTemplateConfigureInfo : UpdatableObject
    {
        public string briefcaseTemplateName { get; set; }
        public int action { get; set; }
        public string matchTemplate { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Views action as a flag: only action 3 reads as ignored. Setting false writes 0, so an
        /// item with action 2 that is set to not ignored ends with action 0. The change notice
        /// names ignore, not action.
        /// </summary>
        public bool ignore
        {
            get { return action == 3; }
            set { action = value ? 3 : 0; this.OnPropertyChanged(nameof(ignore)); }
        }
        private bool _item = true;
        public bool item_Enabled { get { return this._item; } set { this._item = value; this.OnPropertyChanged(nameof(item_Enabled)); } }
        private bool highlight = false;
        public bool ShouldHighlight { get { return this.highlight; } set { this.highlight = value; this.OnPropertyChanged(nameof(ShouldHighlight)); } }

        /// <summary>
        /// Must be non-null before SelectCommand runs, since its body reads this array without a
        /// check.
        /// </summary>
        public string[] validTemplateNames { get; set; }

        /// <summary>
        /// Returns a new command on each get. The first list entry offers matchTemplate and is
        /// preselected when briefcaseTemplateName is empty or not in validTemplateNames; otherwise
        /// it is blank and unselected. For example, with names A and B and B current, the entries
        /// are blank, A, B and the list starts at index 2; with an unknown current name, the first
        /// entry is chosen at index 0.
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    TemplateSelectionDialogViewModel viewModel = new TemplateSelectionDialogViewModel
                    {
                        Listing = new List<TemplateSelectionDialogEntryViewModel> { new TemplateSelectionDialogEntryViewModel() { Name = briefcaseTemplateName == null || briefcaseTemplateName == "" || !validTemplateNames.Contains(briefcaseTemplateName) ? matchTemplate : "", Id = 0, ShowColor = false, Rename = true, Matchname = false, IsSelected = (briefcaseTemplateName == null || briefcaseTemplateName == "" || !validTemplateNames.Contains(briefcaseTemplateName)) } },
                        Title = Strings.UI_CHOOSE_A_TEMPLATE
                    };
                    viewModel.Listing.AddRange(validTemplateNames.Select(t => new TemplateSelectionDialogEntryViewModel { Name = t, Id = 1, ShowColor = false, Rename = false, Matchname = true, IsSelected = (t == briefcaseTemplateName) }));
                    viewModel.InitialScrollPosition = viewModel.Listing.IndexOf(viewModel.Listing.FirstOrDefault(item => item.IsSelected));
                    if (viewModel.InitialScrollPosition < 0)
                        viewModel.InitialScrollPosition = 0;
                    viewModel.SelectedEntry = viewModel.Listing[viewModel.InitialScrollPosition];
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<TemplateSelectionDialogResult>(viewModel, result =>
                    {
                        // Cancel leaves both names untouched. Otherwise both take the chosen
                        // entry's Name, but only matchTemplate raises a change notice.
                        if (result.IsCanceled)
                            return;
                        matchTemplate = result.SelectedEntry.Name;
                        briefcaseTemplateName = result.SelectedEntry.Name;
                        this.OnPropertyChanged("matchTemplate");
                    });
                });
            }
        }
    }
    public class BriefcaseTemplateConfigureInfoList
    {
        public bool ignoreAll { get; set; } //true if all documents are marked as Ignore

        private List<BriefcaseTemplateConfigureInfo> m_infoList { get; set; } //list of items
        public BriefcaseTemplateConfigureInfo[] BriefcaseInfo { get; set; }
        public bool canCreateTemplate { get; set; }
        public bool Add(BriefcaseTemplateConfigureInfo info)
        {
            m_infoList.Add(info);
            return true;
        }

        /// <summary>
        /// Copies the collected items into BriefcaseInfo and returns true. With none collected, it
        /// returns false and leaves BriefcaseInfo as it was. Items added later reach the array only
        /// after another call.
        /// </summary>
        public bool MakeBriefcaseInfoList()
        {
            if (m_infoList.Count > 0)
            {
                BriefcaseInfo = m_infoList.ToArray();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Key to resume the upload if error happen
        /// </summary>
        public string resumeToken { get; set; }
        public BriefcaseTemplateConfigureInfoList()
        {
            canCreateTemplate = true;
            m_infoList = new List<BriefcaseTemplateConfigureInfo>();
        }
    }

    /// <summary>
    /// Web Service to set doc props
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/ImportBriefCase")]
    public class ImportBriefCaseWS : StreamWebService<string>
    {
        public override Dictionary<string, object> GetQueryParameters()
        {
            Dictionary<string, object> queryParameters = base.GetQueryParameters() ?? new Dictionary<string, object>();
            return queryParameters;
        }

        #region Virtual Methods

        /// <summary>
        /// UploadFilePath is assigned even when null, replacing whatever the base request held.
        /// </summary>
        public override RestRequest BuildRequest()
        {
            RestRequest request = base.BuildRequest();
            request.RequestType = RequestType.Upload;
            request.UploadFilePath = UploadFilePath;
            return request;
        }

        #endregion Virtual Methods

        #region Properties

        public string UploadFilePath { get; set; }

        #endregion Properties
    }
}
