/*
 * Shared base for calls that create an entry. After deserializing, an ID of 0 or less means no
 * entry was made: a server Message turns into HasError and Error, and otherwise nothing more
 * happens. For a real ID, the entry manager is updated from the reply's Rows when sent, or else
 * from a single row built from ID and Name.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class CreateNewEntryRequest
    {
        public int parentFolderID { get; set; }
        public bool autoRename { get; set; }
    }
    #endregion
    #region Response
    public class CreateNewEntryResponse
    {
        public int ID { get; set; }
        public string Name { get; set; }

        // If the source document cannot be renamed because an entry with the same name already exists.
        public string AvailableName { get; set; }

        public bool AlreadyExists { get; set; }

        public string Message { get; set; }

        public List<Dictionary<string, object>> Rows { get; set; }
    }
    #endregion
    public abstract class CreateNewEntryWS<TRequest, TResponse> : JsonWebService<TRequest, TResponse>
        where TRequest : CreateNewEntryRequest
        where TResponse : CreateNewEntryResponse
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            // manually update manager
            if (ResponseData.ID <= 0)
            {
                // Setting HasError here makes Complete treat the reply as a failure: callbacks see
                // Error, and the alert shows the server's Message unless ShouldShowAlert was
                // turned off.
                if (!string.IsNullOrWhiteSpace(ResponseData.Message))
                {
                    HasError = true;
                    Error = new Error { Message = ResponseData.Message };
                    return;
                }
                else
                    return;
            }

            // Full rows from the server are preferred; the raw update is used only when Rows is
            // null.
            if (ResponseData.Rows != null)
            {
                Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntriesUsingDictionary(ResponseData.Rows, null);
            }
            else
                UpdateEntryRaw();
        }

        /// <summary>
        /// Example: an ID of 42 and a Name of "Reports" become one dictionary {ID: 42, Name:
        /// "Reports"}. It is virtual so a subclass can send more fields.
        /// </summary>
        protected virtual void UpdateEntryRaw()
        {
            Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntriesUsingDictionary(new List<Dictionary<string, object>>()
            {
                new Dictionary<string, object>()
                {
                    { "ID", ResponseData.ID },
                    { "Name", ResponseData.Name},
                }
            }, null);
        }
    }
}
