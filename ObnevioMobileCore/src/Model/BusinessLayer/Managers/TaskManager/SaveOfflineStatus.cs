/*
 * Holds what the task list shows for a save-offline task: its title, its scaled progress and
 * whether a cancel button appears. The title is an explicit value if one was set, otherwise it is
 * looked up by Token in the task manager's file-name map for the two import types. ProgressChanged
 * stores the raw value, and scaling is applied only when Progress is read.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Entry;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Upload;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager
{
    /// <summary>
    /// Status for a save-offline task; it can be cancelled only when a cancel command has been
    /// assigned.
    /// </summary>
    public class SaveOfflineStatus : OperationStatus
    {
        private string _operationTitle;
        private int _progress = 0;
        public override bool Cancelbuttonvisible
        {
            get
            {
                // Assigning any command shows the button; leaving CancelTaskCommand null hides it.
                return CancelTaskCommand!=null;
            }
        }
        public override string OperationTitle {
            get
            {
                // A whitespace-only explicit title counts as unset and falls through to the built
                // title.
                if (!string.IsNullOrWhiteSpace(_operationTitle))
                {
                    return _operationTitle;
                }
                string name = "";
                switch (OperationType)
                {
                    case "Import":
                        name = "";
                        // When Token is missing from the map, TryGetValue leaves name null, so the
                        // title ends after " : ".
                        Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map.TryGetValue(Token, out name);
                        return OperationType + " : " + name;
                    case "Import e-Document":
                        name = "";
                        Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map.TryGetValue(Token, out name);
                        return OperationType + " : " + name;
                    // Every other operation type gets an empty title unless one was set
                    // explicitly.
                    default:
                        return "";
                }
            }
                
        }
        public void SetOperationTitle(string title)
        {
            // No change notification is raised here, so the view picks the title up only on its
            // next read.
            _operationTitle = title;
        }
        public override int Progress {
            get
            {
                if(OperationType=="Import" || OperationType =="Import e-Document")
                {
                    // Same split as MobileEndStatus: imports report 0 to 20 here, e.g. 100 shows
                    // as 20.
                    return _progress / 5;
                }
                // Non-import types report the raw value unchanged, e.g. 45 stays 45.
                return _progress;
            }
            set { _progress = value; }
        }

        /// <summary>
        /// The raw value is stored as is, so for imports a raw 50 reads back as 10.
        /// </summary>
        public void ProgressChanged(object sender, StatusProgressArgs args)
        {
            Progress = args.Progress;
        }
    }
}
