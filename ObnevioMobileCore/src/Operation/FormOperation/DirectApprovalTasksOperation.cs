/*
 * Queues a direct approval of form tasks, then sends one web service request that completes all of
 * them. Each factory sets the action text and either worker resumes or task views, then puts the
 * operation on the default queue. Start later chooses the request type from the user's IsPA
 * setting. The inherited ResponseReceived handler processes the reply, using the Complete action
 * type and the completion toasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    public class DirectApprovalTasksOperation : FormsTaskOperation
    {
        /// <summary>
        /// Action text, sent unchanged as Action in whichever request Start builds.
        /// </summary>
        public String action { get; set; }

        /// <summary>
        /// Non-PA factory: only Resumes is filled, so Start can build a request from it only in the
        /// non-PA branch.
        /// </summary>
        public static DirectApprovalTasksOperation DirectAct(WorkerResumeDC[] resumes, string actionText)
        {
            //WS Call
            var directApprovalTasksOperation = new DirectApprovalTasksOperation
            {
                action = actionText,
                Resumes = resumes,
            };

            directApprovalTasksOperation.AddToDefaultQueue();

            return directApprovalTasksOperation;
        }

        /// <summary>
        /// PA factory: only PATasks is filled, whose Id values become SelectedIds in the PA
        /// request.
        /// </summary>
        public static DirectApprovalTasksOperation DirectAct(TaskView[] tasks, string actionText)
        {
            //WS Call
            var directApprovalTasksOperation = new DirectApprovalTasksOperation
            {
                action = actionText,
                PATasks = tasks,
            };

            directApprovalTasksOperation.AddToDefaultQueue();

            return directApprovalTasksOperation;
        }

        /// <summary>
        /// The PA branch reads only PATasks and the other branch only ResumeIdString, so the
        /// factory overload used must match the user's current IsPA setting.
        /// </summary>
        protected override void Start()
        {
            IWebService<List<BulkActionResultDC>> webservice;
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                webservice = new PADirectApproveTaskWS
                {
                    RequestData = new DirectApprovalDC
                    {
                        Action = action,
                        SelectedIds = PATasks.Select(task => task.Id).ToList()
                    }
                };
            } else
            {
                webservice = new DirectApprovalWS
                {
                    RequestData = new DirectApprovalRequest
                    {
                        Action = action,
                        ResumeIds = ResumeIdString
                    },

                };
            }
            // The indicator and callback are attached before Send, so the reply from either
            // service type reaches ResponseReceived.
            webservice.AddIndicator(this);
            webservice.AddResponseCallback(ResponseReceived);
            webservice.Send();
        }

        protected override TaskNotiicationActionType ActionType => TaskNotiicationActionType.Complete;
        protected override string ToastForSingleTask => Strings.UI_TASK_COMPLETE_SUCCESS;

        protected override string ToastForMultiTasks => Strings.UI_TASKS_COMPLETE_SUCCESS_FORMATTER;
    }
}
