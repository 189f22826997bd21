/*
 * Holds the status of an operation that appears in the task list with no cancel option. Its title
 * comes from SetOperationTitle when one is set, and otherwise from the task manager's filename map
 * for the import types. Raw progress arrives through ProgressChanged. For Import and Import
 * e-Document, Progress scales 0 to 100 down to 0 to 20, which joins up with the 20 to 100 range
 * that AsyncOpStatusForClient reports for the same types.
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
    public class MobileEndStatus : OperationStatus
    {
        private string _operationTitle;
        private int _progress = 0;
        public enum RwsTaskType
        {
            Delete,
            Move,
            Copy,
            Export,
            Import,
            CreateDocument,
            ImportEDoc,
            ImportImage,
            ImportBriefcase
        };
        public override bool Cancelbuttonvisible
        {
            get
            {
                return false;
            }
        }
        public override string OperationTitle {
            get
            {
                // An explicit title wins; a null, empty or whitespace title falls back to the
                // computed one.
                if (!string.IsNullOrWhiteSpace(_operationTitle))
                {
                    return _operationTitle;
                }
                string name = "";
                switch (OperationType)
                {
                    case "Import":
                        name = "";
                        // A token missing from the map leaves name null, so the title ends in " :
                        // " with nothing after it.
                        Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map.TryGetValue(Token, out name);
                        return OperationType + " : " + name;
                    case "Import e-Document":
                        name = "";
                        Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map.TryGetValue(Token, out name);
                        return OperationType + " : " + name;
                    // Import Briefcase gets a filename title here, which AsyncOpStatusForClient
                    // does not give it.
                    case "Import Briefcase":
                        name = "";
                        Mvx.IoCProvider.Resolve<ITaskManager>().token_filename_map.TryGetValue(Token, out name);
                        return OperationType + " : " + name;
                    default:
                        return "";
                }
            }
                
        }
        public void SetOperationTitle(string title)
        {
            _operationTitle = title;
            // Raises the change so that bound views re-read the OperationTitle getter.
            OnPropertyChanged("OperationTitle", true);
        }
        public override int Progress {
            get
            {
                if(OperationType=="Import" || OperationType =="Import e-Document")
                {
                    // Integer division: 100 gives 20, 50 gives 10, and 4 gives 0.
                    return _progress / 5;
                }
                return _progress;
            }
            set { _progress = value; }
        }

        public void ProgressChanged(object sender, StatusProgressArgs args)
        {
            // Stores the raw value; the scaling happens in the getter.
            Progress = args.Progress;
        }
    }
}
