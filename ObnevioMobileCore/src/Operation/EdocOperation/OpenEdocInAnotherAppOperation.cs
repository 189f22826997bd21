/*
 * Opens or shares an electronic document with another app after checking that exports are allowed.
 * Start ends at once for a null Edoc, and shows an error when exports are disabled for a document
 * that is not offline. When an online document that needs a reason is being shared, an audit
 * reason dialog comes first, and the chosen reason is recorded and reported before the share runs.
 * IsDone is set on every path, inside the dialog callback when a dialog is shown.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation.EdocOperation
{
    public class OpenEdocInAnotherAppOperation : ConcurrentOperation
    {
        /// <summary>
        /// Set only when the audit reason dialog was shown; passed on to IOpenEdocTask.Share.
        /// </summary>
        private bool _dialogOpened;
        
        public Edoc Edoc { get; set; }

        public bool UseShare { get; set; }

        public static OpenEdocInAnotherAppOperation OpenEdocInAnotherApp(Edoc edoc, bool useShare = false)
        {
            var op = new OpenEdocInAnotherAppOperation() { Edoc = edoc, UseShare = useShare };
            op.AddToDefaultQueue();
            return op;
        }

        protected override void Start()
        {
            if (Edoc == null)
            {
                IsDone = true;
                return;
            }

            // Offline documents are not subject to the DisableExports setting.
            if (!Edoc.Entry.Entity.IsOffline && Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableExports)
            {
                ShowError(Strings.MSG_EXPORT_EDOC_DISABLED);
                IsDone = true;
                return;
            }

            // A reason is asked for only when sharing; opening skips it even when NeedReason is
            // set.
            if (Edoc.NeedReason && !Edoc.Entry.Entity.IsOffline && UseShare)
            {
                _dialogOpened = true;
                DialogViewPresenter.ShowDialog<AuditReasonDialogResult>(
                    new AuditReasonDialogViewModel(Edoc.ExportReasons), (result) =>
                {
                    if (result.IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    ReportAuditReason(result.AuditReason.Key, result.AuditComment);
                    DoOpenInAnotherApp();
                    IsDone = true;
                });
            }
            else
            {
                DoOpenInAnotherApp();
                IsDone = true;
            }
        }

        /// <summary>
        /// Stores the reason on the Edoc, then reports it by one of two requests chosen by the
        /// addon feature flag; both are sent without waiting and without alerts.
        /// </summary>
        private void ReportAuditReason(int reasonId, string comment)
        {
            Edoc.SetReason(reasonId, comment);
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasReportExportReasonFeature)
            {
                var ws = new ReportExportReasonWS
                {
                    RequestData = new ReportExportReasonRequest
                    {
                        comment = comment,
                        docId = Edoc.Entry.Entity.EntryID,
                        reasonId = reasonId
                    },
                    ShouldShowAlert = false
                };
                ws.Send();
            }
            else
            {
                // Without the reporting feature, the reason is sent with an export file request
                // marked HasAuditReason.
                var exportFileWebService = new GetExportFileEdocWS
                {
                    RequestData = new GetExportFileEdocRequest
                    {
                        EntryId = Edoc.Entry.Entity.EntryID,
                        HasAuditReason = true,
                        AuditReasonId = reasonId,
                        AuditComments = comment
                    },
                    ShouldShowAlert = false
                };
                exportFileWebService.Send();
            }
        }

        /// <summary>
        /// UseShare picks between sharing and plainly opening the document through the resolved
        /// IOpenEdocTask.
        /// </summary>
        private void DoOpenInAnotherApp()
        {
            var task = Mvx.IoCProvider.Resolve<IOpenEdocTask>();
            if (UseShare)
                task.Share(Edoc, _dialogOpened);
            else
                task.Open(Edoc);
        }
    }
}
