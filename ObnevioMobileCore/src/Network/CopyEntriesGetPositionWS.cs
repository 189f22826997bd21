/*
 * Copies entries and asks the server for their new position. The request adds page, folder,
 * listing and sort data to the plain copy request. After the typed parse, each id in
 * FailedEntryIDs is looked up in the local entry manager to get its name, paired with the server
 * message at the same index, and all failures are reported once through the error reporter.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using System.Text;
using System;
using MvvmCross;
using Obnevio.Mobile.Core.Model;

namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class CopyEntriesGetPositionRequest : CopyEntriesRequest
    {
        public List<int> entryPages { get; set; }

        public int isFolder { get; set; }
        public string listingID { get; set; }
        public int lsort { get; set; }
    }
    #endregion

    #region Response
    public class CopyEntriesGetPositionResponse : CopyEntriesResponse
    {
        public int SmallestRowNum { get; set; }

        public TimeSpan Time { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Parallel to FailedMessages: entry i failed with message i, so FailedMessages needs at
        /// least as many items.
        /// </summary>
        public List<int> FailedEntryIDs { get; set; }
        public List<string> FailedMessages { get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CopyEntriesGetIndex")]
    public class CopyEntriesGetPositionWS : CopyEntriesWS<CopyEntriesGetPositionRequest, CopyEntriesGetPositionResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            if (ResponseData.FailedEntryIDs != null && ResponseData.FailedEntryIDs.Count > 0)
            {
                StringBuilder failMsg = new StringBuilder();
                for (var i = 0; i < ResponseData.FailedEntryIDs.Count; i++)
                {
                    // GetEntry must find each failed id in the local entries, because its
                    // Entity.Name goes into the message.
                    failMsg.AppendFormat(Strings.MSG_FAILED_TO_COPY, Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(ResponseData.FailedEntryIDs[i], null).Entity.Name);
                    failMsg.AppendLine();
                    failMsg.AppendLine(ResponseData.FailedMessages[i]);
                    failMsg.AppendLine();
                }
                // The report goes out from the parse, and HasError stays false, so the call itself
                // still completes as a success.
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(failMsg.ToString(), null);
            }
        }
    }
}
