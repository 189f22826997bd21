/*
 * Holds the inputs for deleting entries: the selected entry IDs, a string of failed entry names,
 * and an Offline flag.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Network.Entry.Delete;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using SQLite;
using Obnevio.Mobile.Core.Model.DataAccessLayer;

namespace Obnevio.Mobile.Core.Operation
{
    // parameter data structure for deleting entries
    public class DeleteEntriesParameter
    {
        /// <summary>
        /// Holds the caller's list as passed in; no copy is made here.
        /// </summary>
        public List<int> SelectedEntryIDs;
        public string FailedEntryNames;
        /// <summary>
        /// Not set by the constructor, so it stays false unless assigned afterwards.
        /// </summary>
        public bool Offline;

        public DeleteEntriesParameter(List<int> selectedEntryIDs, string failedEntryNames)
        {
            SelectedEntryIDs = selectedEntryIDs;
            FailedEntryNames = failedEntryNames;
        }
    }
}
