/*
 * Shows the details of one secure share. Prepare copies the recipient, status, dates, file list
 * and download count from the given shared entry into properties with private setters. The caption
 * properties supply localized labels for each value. The values are set once and raise no change
 * notifications, so views read them as they stand after Prepare.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Network.SecureShare;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Navigation;
using MvvmCross.Logging;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public class SecureShareDetailsViewModel: ContentViewModel, MvvmCross.ViewModels.IMvxViewModel<SharedEntry>
    {
        SharedEntry _parameter;
		
		public string Title { get { return Strings.UI_SHARE_DETAILS; } }
		public string SharedWithText { get { return Strings.UI_SHARE_WITH; } }
		public string StatusText { get { return Strings.UI_STATUS; } }
		public string DateSharedText { get { return Strings.UI_SHARED_DATE_SHARED; } }
		public string ExpirationText { get { return Strings.UI_SHARED_EXPIRATION; } }
		public string DocumentNameText { get { return Strings.UI_DOCUMENT_NAME; } }
		public string FilesDownloadedText { get { return Strings.UI_FILES_DOWNLOADED; } }
		
		public string SharedWith { get; private set; }

		public string Status { get; private set; }

		public string DateShared { get; private set; }

		public string Expiration { get; private set; }

		public IList<FileInfo> DocumentNameList { get; private set; }

		

		public string FilesDownloaded { get; private set; }

        public void Prepare(SharedEntry parameter)
        {
			_parameter = parameter;
			SharedWith = parameter.Recipient;
			Status = parameter.Status;
			// Both dates become text through a plain ToString call on the shared entry's values;
			// no format is applied here.
			DateShared = parameter.DateShared.ToString();
			Expiration = parameter.Expiration.ToString();
			// The view lists the files straight from the shared entry's FileInfos collection.
			DocumentNameList = parameter.FileInfos;
			FilesDownloaded = parameter.FilesDownloaded;
        }
		
		public SecureShareDetailsViewModel(IMvxNavigationService navigationService = null) : base(navigationService){

        }
    }
}
