/*
 * Moves entries and asks the server for their new position. The request adds page, folder, listing
 * and sort data to the plain move request. After the typed parse, each id in FailedEntryIDs is
 * looked up in the local entry manager for its name, paired with the server message at the same
 * index, and all failures are reported together once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Obnevio.Mobile.Core.Model;

namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class MoveEntriesGetPositionRequest : MoveEntriesRequest
    {
        public List<int> entryPages { get; set; }

        public int isFolder { get; set; }

        public string listingID { get; set; }

        public int lsort { get; set; }
    }
    #endregion

    #region Response
    public class MoveEntriesGetPositionResponse : MoveEntriesResponse
    {
        public int SmallestRowNum { get; set; }

        public TimeSpan Time { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Parallel to FailedMessages: entry i failed with message i, so both lists need matching
        /// lengths.
        /// </summary>
        public List<int> FailedEntryIDs { get; set; }

        public List<string> FailedMessages { get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/MoveEntriesGetIndex")]
    public class MoveEntriesGetPositionWS : MoveEntriesWS<MoveEntriesGetPositionRequest, MoveEntriesGetPositionResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);

            if (ResponseData.FailedEntryIDs != null && ResponseData.FailedEntryIDs.Count > 0)
            {
                StringBuilder failMsg = new StringBuilder();
                for (var i = 0; i < ResponseData.FailedEntryIDs.Count; i++)
                {
                    // The failed id must be known to the entry manager, because its Entity.Name
                    // goes into the message.
                    failMsg.AppendFormat(Strings.MSG_FAILED_TO_MOVE, Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(ResponseData.FailedEntryIDs[i], null).Entity.Name);
                    failMsg.AppendLine();
                    failMsg.AppendLine(ResponseData.FailedMessages[i]);
                    failMsg.AppendLine();
                }

                // The report is raised from the parse without setting HasError, so the callbacks
                // still see a success.
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(failMsg.ToString(), null);
            }
        }
    }
}
