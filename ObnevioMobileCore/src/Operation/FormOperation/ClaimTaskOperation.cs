/*
 * Queues a claim request for a batch of tasks, sends it to the server, and leaves response
 * handling, error reporting and toasts to FormsTaskOperation. ClaimTasks and ClaimPAtasks each set
 * one task array, add the job to the default queue and return it. Start may record an analytics
 * event, then picks one of three web services from the user settings. Each web service reports
 * progress through this operation and passes its reply to the ResponseReceived overload that
 * matches its response type.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    public class ClaimTaskOperation : FormsTaskOperation
    {
        /// <summary>
        /// Self-started factory function of Claim operation for regular tasks
        /// </summary>
        /// <param name="resumes"></param>
        /// <returns></returns>
        public static ClaimTaskOperation ClaimTasks(WorkerResumeDC[] resumes)
        {
            // Only Resumes is set here, and Start turns it into the comma-separated request
            // string: ids a and b give "a,b".
            var job = new ClaimTaskOperation { Resumes = resumes };
            job.AddToDefaultQueue();
            return job;
        }

        /// <summary>
        /// Self-started factory function of Claim operation for PA tasks
        /// </summary>
        /// <param name="tasks"></param>
        /// <returns></returns>
        public static ClaimTaskOperation ClaimPAtasks(TaskView[] tasks)
        {
            // Only PATasks is set, so ResumeIdString yields an empty string and the ids come from
            // PATasks in the bulk PA branch of Start.
            var job = new ClaimTaskOperation { PATasks = tasks };
            job.AddToDefaultQueue();
            return job;
        }

        protected override void Start()
        {
            // The AssignToMe analytics event is sent only for a cloud connection with Segment
            // enabled in the local repository settings; the claim goes ahead either way.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<string, Object> properties = new Dictionary<string, Object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("Type", "Both");
                properties.Add("RepoId", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                properties.Add("FormId", Mvx.IoCProvider.Resolve<ISegmentService>().FormId);
                properties.Add("Mobile OS", Core.BaseApp.Platform.ToString());
                bool isPA = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA;
                properties.Add("Forms Type", isPA ? "PA" : "Legacy");
                Mvx.IoCProvider.Resolve<Util.ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "AssignToMe", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
            // Built before the branch because the bulk non-PA service and the fallback service
            // both send this same resume id string.
            var request = new SimpleDC() { String = ResumeIdString };

            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportBulkActions)
            {
                IWebService<List<BulkActionResultDC>> ws;
                // PA claims send the task ids as a list instead of the resume id string.
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    ws = new PAClaimTaskWS
                    {
                        RequestData = new GeneralTaskOperationDC { SelectedIds = PATasks.Select(t => t.Id).ToList() }
                    };
                }
                else
                {
                    ws = new BulkClaimTasksWS { RequestData = request };
                }
                // Registering this operation as indicator lets StartIndicating and StopIndicating
                // open and close the progress dialog.
                ws.AddIndicator(this);
                // Passed as a method group, ResponseReceived binds to the List<BulkActionResultDC>
                // overload, since ws is typed for that response.
                ws.AddResponseCallback(ResponseReceived);
                ws.Send();
            }
            else
            {
                // fallback to normal flow
                var ws = new ClaimTasksWS { RequestData = request };
                ws.AddIndicator(this);
                ws.AddResponseCallback(ResponseReceived);
                ws.Send();
            }
        }

        protected override TaskNotiicationActionType ActionType => TaskNotiicationActionType.Claim;

        protected override string ToastForSingleTask => Resources.Strings.UI_TASK_CLAIM_SUCCESS;

        protected override string ToastForMultiTasks => Resources.Strings.UI_TASKS_CLAIM_SUCCESS_FORMATTER;
    }
}
