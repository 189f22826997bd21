/*
 * Holds one secure share for display: recipient, status, dates, files and share id, with Title
 * showing the recipient. DetailText picks which date to show from CurrentSort and formats it
 * through the resolved IDateTimeUtil. ShouldHighlight raises a property change when it is set.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.SecureShare;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.ViewModels;
using FileInfo = Obnevio.Mobile.Core.Network.SecureShare.FileInfo;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class SharedEntry: UpdatableObject
    {
        public string Recipient { set; get; }

        public string Status { set; get; }

        public DateTime DateShared { set; get; }

        public DateTime Expiration { set; get; }

        public bool IsExpired { set; get; }

        public IList<FileInfo> FileInfos { set; get; }

        public string FilesDownloaded { set; get; }

        /**
         * ID of the Secure Share
         */
        public string ShareId { set; get; }

        /// <summary>
        /// Title is read from Recipient each time it is requested.
        /// </summary>
        public string Title => Recipient;

        public SharedFilesSortType CurrentSort { get; set; }

        public string DetailText
        {
            get
            {
                // Only the Expiration sort shows the expiry date; DateShared and any other sort
                // value show the share date.
                switch (CurrentSort)
                {
                    case SharedFilesSortType.DateShared:
                        return Strings.UI_SHARED_DATE_SHARED + ": " + Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(this.DateShared);
                    case SharedFilesSortType.Expiration:
                        return Strings.UI_SHARED_EXPIRATION + ":" + Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(this.Expiration);
                    default:
                        return Strings.UI_SHARED_DATE_SHARED + ": " + Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(this.DateShared);
                }
            }
        }

        private bool _shouldHighlight;
        public bool ShouldHighlight
        {
            get
            {
                return _shouldHighlight;
            }
            // The change notification is raised on every set, even when the value does not change.
            set
            {
                _shouldHighlight = value;
                OnPropertyChanged("ShouldHighlight", true);
            }
        }
    }
}
