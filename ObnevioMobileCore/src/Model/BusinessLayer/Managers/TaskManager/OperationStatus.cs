/*
 * Base status record for the task list. Subclasses override Progress, ProgressNumber,
 * OperationTitle, Cancelbuttonvisible and CancelTaskCommand. The percentage text and the Hidden
 * flag here are computed from whatever ProgressNumber those overrides return.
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
using System.Windows.Input;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager
{
    public class OperationStatus : UpdatableObject
    {
        public string Token { get; set; }
        private bool highlight = false;
        public virtual int Progress { get; set; }
        public string Error { get; set; }
        public string OperationType { get; set; }

        public virtual string OperationTitle { get; set; }

        public virtual bool Cancelbuttonvisible { get; set; }

        public virtual bool ShouldHighlight
        {
            get { return highlight; }
            // Only this setter raises a change notification; the other setters here do not.
            set { highlight = value; OnPropertyChanged("ShouldHighlight", true); }
        }
        public string ProgressPercentText
        {
            // For example, a ProgressNumber of 60 gives "60%".
            get { return ProgressNumber+ "%"; }
        }
        public bool Hidden
        {
            // True only at exactly 100, so any other value keeps the entry visible.
            get { return 100 == ProgressNumber; }
        }
        /// <summary>
        /// Defaults to Progress unchanged; AsyncOpStatusForClient overrides it to turn -1 into 0.
        /// </summary>
        public virtual int ProgressNumber { get { return Progress; } }
        public virtual string CancelString { get { return "Cancel"; }  }

        public virtual ICommand CancelTaskCommand { get; set; }
    }
	/// <summary>
	/// Event data that passes a raw percentage to the ProgressChanged handlers, which store it
	/// unscaled.
	/// </summary>
	public class StatusProgressArgs : EventArgs
	{
        public int Progress { get; set; }
	}
}
