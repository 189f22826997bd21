/*
 * Loads the flat list of libraries from the server and fills this listing with one Library per
 * returned row. RefreshListing only starts the request. The asynchronous callback rebuilds Rows
 * and raises the refreshed event, so the listing counts as uninitialized until the reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class LibraryList : BaseListing<Library>
    {
        public override void RefreshListing()
        {
            DownloadLibraryList();
        }

        private void DownloadLibraryList()
        {
            // If the request fails, this stays false, since the callback acts only on success.
            Initialized = false;

            var webservice = new GetLibraryListWS
            {
                RequestData = new GetLibraryListRequest()
            };
            webservice.AddResponseCallback((response) =>
            {
                if (!response.HasError)
                {
                    UpdateLibraryList(response.ResponseData.Rows);
                }

                return;
            });
            webservice.Send();
        }

        private void UpdateLibraryList(IEnumerable<Dictionary<string, object>> rows)
        {
            if (TotalRows > 0)
            {
                ClearListing(true);
            }
            foreach (Dictionary<string, object> row in rows)
            {
                // A boxed int is used directly; any other value is parsed from its text, so a long
                // 7 becomes "7" and then 7. A null value makes ToString throw.
                var libraryId = row["ID"];
                var libraryName = row["Name"];
                var library = new LibraryEntity
                {
                    Id = libraryId is int ? (int)libraryId : int.Parse(libraryId.ToString()),
                    Name = libraryName is string ? (string)libraryName : libraryName.ToString()
                };
                Rows.Add(new Library(library));
            }

            Initialized = true;
            OnRefreshed(new EventArgs());
        }
    }
}
