/*
 * Parses a push notification for display only, the same way NotificationViewModel does for Forms
 * tasks, but without entry topics, commands or a base view model. Initialize fills Contract, one
 * of the two task message shapes, Title and Text. NeedVisualNotification then reads them to decide
 * whether to show the notification.
 */
using System;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Newtonsoft.Json;
namespace Obnevio.Mobile.Core.ViewModel
{
    public class OffLineNotificationViewModel
    {
        /// <summary>
        /// Null until Initialize runs, and still null if the JSON was the literal null.
        /// </summary>
        public NotificationContract Contract = null;
        public CompactFormsTaskParameter CompactFormsTaskMessage;
        public FormsTaskParameters FormsTaskMessage;

        public string Title { get; set; }
        public string Text { get; set; }

        public void Initialize(string message)
        {
            NotificationContract contract = JsonConvert.DeserializeObject<NotificationContract>(message);
            Initialize(contract);
        }

        public void Initialize(NotificationContract contract)
        {
            Contract = contract;
            if (Contract != null)
            {
                // Only Forms task topics are parsed. Any other notification leaves Title, Text and
                // both message fields as they were. Topic must be non-null here.
                if (Contract.Application == RegisteredApplication.LFForms.ToString() &&
                   Contract.Topic.StartsWith("Task."))
                {
                    // iOS payloads use the compact shape; other platforms use the full shape,
                    // which keeps the owner under Task.
                    if (BaseApp.Platform == PlatformType.iOS)
                    {
                        CompactFormsTaskMessage = JsonConvert.DeserializeObject<CompactFormsTaskParameter>(contract.Message);
                        Title = CompactFormsTaskMessage.Title;
                        Text = CompactFormsTaskMessage.Text;
                    }
                    else 
                    {
                        FormsTaskMessage = JsonConvert.DeserializeObject<FormsTaskParameters>(contract.Message);
                        Title = FormsTaskMessage.Title;
                        Text = FormsTaskMessage.Text;
                    }
                }
            }
        }

        public bool ShouldIgnoreNotification
        {
            get
            {
                // Always false, so no notification is filtered out.
                return false;
            }
        }

        public bool NeedVisualNotification
        {
            get
            {
                // True only for new or reassigned tasks whose owner SID equals RecipientSid. With
                // no parsed task message, the result is false.
                if (CompactFormsTaskMessage != null)
                {
                    return (Contract.Topic == FormsTopic.Task.NewTask ||
                        Contract.Topic == FormsTopic.Task.ReassignTask)
                        && CompactFormsTaskMessage.OwnerSid == Contract.RecipientSid;
                }
                else if (FormsTaskMessage != null)
                {
                    return (Contract.Topic == FormsTopic.Task.NewTask ||
                        Contract.Topic == FormsTopic.Task.ReassignTask) &&
                        FormsTaskMessage.Task.TaskOwner.Sid == Contract.RecipientSid;
                }
                return false;
            }
        }

    }
}
