/*
 * Presents one step of a workflow instance's history as a timeline entry, built from a history
 * record and its main instance. Nearly all display text and flags are computed on read from
 * History.Status, the step's submission, its payment history and its worker resumes. Two flags,
 * ShouldShowViewing and ShouldShowView, are computed by UpdateViewingStatus from the current
 * user's view rights and from whether this step matches the submission or resume id the caller is
 * currently showing. ViewCommand runs the caller-supplied BackAction and then navigates to the
 * form for this step's submission or, if there is none, its first worker resume. Position flags
 * and the detail toggle are settable and raise change notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class WorkerInstanceHistoryEntryViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the settable flags; their setters raise property change notifications
        /// so bound views refresh.
        /// </summary>
        private bool _isFirstItem;
        private bool _isLastItem;
        private bool _showDetail;
        private bool _shouldShowViewing;
        private bool _shouldShowView;

        public WorkerInstanceHistoryDC History { get; }
        public MainInstanceDC MainInstance { get; }
        public int CurrentSubmissionId { get; }
        public string CurrentResumeid { get; }
        /// <summary>
        /// Filled in reverse order of History.SubSteps by the constructor.
        /// </summary>
        public ObservableCollection<WorkerInstanceHistorySubstepEntry> SubSteps { get; set; } = new ObservableCollection<WorkerInstanceHistorySubstepEntry>();

        public WorkerInstanceHistoryEntryViewModel(
            Obnevio.Mobile.Core.Network.Forms.DataContract.WorkerInstanceHistoryDC history,
            Obnevio.Mobile.Core.Network.Forms.DataContract.MainInstanceDC instance,
            string currentResumeid = null,
            int currentSubmissionId = 0)
        {
            History = history;
            MainInstance = instance;
            if (HasSubSteps)
            {
                foreach (var subStep in History.SubSteps)
                {
                    // Inserting at index 0 reverses the source order, e.g. substeps A, B, C end up
                    // as C, B, A.
                    SubSteps.Insert(0, new WorkerInstanceHistorySubstepEntry(subStep));
                }
            }
            // The current ids must be set before UpdateViewingStatus runs, because
            // IsViewingCurrentStep compares against them.
            CurrentResumeid = currentResumeid;
            CurrentSubmissionId = currentSubmissionId;
            // Viewing flags are computed once here; since the current ids are read-only, later
            // changes to the history or rights show up only if UpdateViewingStatus is called
            // again.
            UpdateViewingStatus();
        }

        // IsFirstItem and IsLastItem are used to render different UI based on index
        // For example: no vertical line above the first item, no vertical line below the last item
        public bool IsFirstItem
        {
            get => _isFirstItem;
            set
            {
                _isFirstItem = value;
                RaisePropertyChanged(() => IsFirstItem);
            }
        }

        public bool IsLastItem
        {
            get => _isLastItem;
            set
            {
                _isLastItem = value;
                RaisePropertyChanged(() => IsLastItem);
            }
        }

        // IsRunning and IsCompleted are used to differ running, complete and cancelled tasks
        public bool IsRunning
        {
            get
            {
                // The running and completed status sets don't overlap; a status in neither set,
                // e.g. "assigned", makes both false, which leaves Status and most of Description
                // empty.
                switch (History.Status)
                {
                    case "running":
                    case "suspended":
                    case "waiting":
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                switch (History.Status)
                {
                    case "terminate":
                    case "complete":
                    case "interrupte":
                        return true;
                    default:
                        return false;
                }
            }
        }

        // Deciding what UI (section) to render for payment asp flow
        public bool HasPaymentHistory => History.Submission?.PaymentHistory != null;

        public bool IsPaymentSuccess
        {
            get
            {
                // All three payment flags are false when there is no payment history or its
                // TransactionStatus has no value.
                if (HasPaymentHistory && History.Submission.PaymentHistory.TransactionStatus.HasValue)
                {
                    // The decision uses the enum's numeric value: values below 7 count as success.
                    return ((int)History.Submission.PaymentHistory.TransactionStatus.Value) < 7;
                }
                return false;
            }
        }

        public string PaymentSuccessText => Strings.UI_PAYMENT_SUCCESS;

        public bool IsPaymentFailed
        {
            get
            {
                if (HasPaymentHistory && History.Submission.PaymentHistory.TransactionStatus.HasValue)
                {
                    // Values of 7 and above count as failure, except FREE_PAYMENT, which
                    // IsPaymentIgnored reports instead.
                    return ((int)History.Submission.PaymentHistory.TransactionStatus.Value) >= 7 &&
                        History.Submission.PaymentHistory.TransactionStatus != PaymentTransactionStatus.FREE_PAYMENT;
                }
                return false;
            }
        }

        public string PaymentFailedText => Strings.UI_PAYMENT_FAILED;

        public bool IsPaymentIgnored
        {
            get
            {
                if (HasPaymentHistory && History.Submission.PaymentHistory.TransactionStatus.HasValue)
                {
                    return History.Submission.PaymentHistory.TransactionStatus == PaymentTransactionStatus.FREE_PAYMENT;
                }
                return false;
            }
        }

        public string PaymentIgnoredText => Strings.UI_PAYMENT_IGNORED_ACTION;
        // End of deciding what UI (section) to render for payment asp flow

        // Show substep or not
        public bool CanDisplaySubStep
        {
            get
            {
                // Only the task-assignment statuses listed first allow substeps; the second group
                // is listed explicitly but falls through to the same false result as unknown
                // statuses.
                switch (History.Status)
                {
                    case "assigned":
                    case "claimed":
                    case "released":
                    case "unclaimed":
                    case "tasksuspnd":
                    case "reassigned":
                    case "rrobassign":
                        return true;
                    case "terminate":
                    case "complete":
                    case "running":
                    case "waiting":
                    case "suspended":
                    case "assignerr":
                    case "interrupte":
                    default:
                        return false;
                }
            }
        }

        // Display Finish Date
        public bool HasFinishDate => History.Finishdate != null;

        public string FinishDate
        {
            get
            {
                if (HasFinishDate)
                {
                    // The finish date is formatted by the resolved date-time utility; with no
                    // finish date the text is empty.
                    return Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(History.Finishdate.Value);
                }
                return "";
            }
        }
        // End of display Finish Date

        // Status
        public string StepName
        {
            get
            {
                // When Submission is null the comparison is simply false, so the step's own name
                // is used.
                if (History.Submission?.Action == "__WorkflowAction")
                {
                    // System created service task, this happens for workflow start with valid form recipient
                    return Strings.UI_WORKFLOW_START_EVENT;
                }
                else
                {
                    return History.Step.Name;
                }
            }
        }

        public bool HasStatus => !string.IsNullOrWhiteSpace(Status);

        public string Status
        {
            get
            {
                // Running takes precedence; for a completed step the submission's own action text
                // wins, and only a "complete" step without a real submission action falls back to
                // the start label. E.g. a "terminate" step with no submission yields "", so
                // HasStatus is false.
                if (IsRunning)
                {
                    return Strings.UI_IN_PROGRESS;

                }
                else if (IsCompleted)
                {
                    if (History.Submission != null && History.Submission.Action != "__WorkflowAction")
                    {
                        return History.Submission.Action;
                    }
                    if (History.Status == "complete")
                    {
                        return Strings.UI_START;
                    }
                }
                return "";
            }
        }
        // End of Status

        // Description
        public string Description
        {
            get
            {
                string text = "";
                // Payment history takes precedence over the running and completed texts, so a step
                // with payment history never shows assignment or completion text, even when
                // TransactionStatus is null and the result is empty.
                if (HasPaymentHistory)
                {
                    PaymentHistoryDC paymentHistory = History.Submission.PaymentHistory;
                    var transactionStatus = paymentHistory.TransactionStatus;
                    if (transactionStatus != null)
                    {
                        // A missing currency defaults to USD; if conversion yields no currency
                        // object the price uses 2 decimals and the currency text is empty.
                        FormsCurrency currency = (paymentHistory.Currency ?? PaymentCurrency.USD).ToCurrencyObject();
                        // The currency's minor unit sets the decimal places, e.g. minor unit 2
                        // builds the format "{0:F2}", so a price of 12.5 becomes "12.50"; a null
                        // price formats as 0.
                        string paymentPrice = string.Format("{0:F" + (currency?.MinorUnit ?? 2) + "}", paymentHistory.Price.GetValueOrDefault());

                        if (IsPaymentSuccess)
                        {
                            // Payment successful
                            text +=
                                paymentPrice + " " + (currency?.Text) + " " +
                                Strings.UI_IS + " " + Strings.UI_COLLECTED_THROUGH + " " + paymentHistory.PaymentGateway?.ToFriendlyString() + " " +
                                Strings.UI_WITH + " " + Strings.UI_PAYMENT_TRANSACTIONID + ": " + paymentHistory.TransactionId + " " +
                                Strings.UI_AND + " " + Strings.UI_MERCHANT_ID + ": " + paymentHistory.MerchantId;
                        }
                        else if (IsPaymentFailed)
                        {
                            // Payment failed
                            text +=
                                transactionStatus?.ToFriendlyString() + " " +
                                Strings.UI_REFER_TO + " " + Strings.UI_PAYMENT_TRANSACTIONID + ": " + paymentHistory.TransactionId + " " +
                                Strings.UI_AND + " " + Strings.UI_MERCHANT_ID + ": " + paymentHistory.MerchantId;
                        }
                        else if (IsPaymentIgnored)
                        {
                            // The ignored-payment text is a format string that receives the
                            // formatted price.
                            text += string.Format(Strings.UI_PAYMENT_IGNORED, paymentPrice);
                        }
                    }
                }
                else if (IsRunning)
                {
                    // A running user task reads WorkerResumes[0], so such an entry needs at least
                    // one worker resume; the text names either the owner or, when nobody owns it
                    // yet, the approver list.
                    if (History.Step.StepType == "userTask")
                    {
                        text += Strings.UI_ASSINGED_TO;
                        text += " ";
                        if (History.WorkerResumes[0].Owner == null)
                        {
                            text += UserDC.FormatUserList(History.WorkerResumes[0].Approvers);
                        }
                        else
                        {
                            // A single owner is wrapped in a one-element list so the same list
                            // formatter can be used.
                            text += UserDC.FormatUserList(new System.Collections.Generic.List<object>() { History.WorkerResumes[0].Owner });
                        }
                        text += " ";
                        if (History.StartDate != null)
                        {
                            text += Strings.UI_STARTED_ON;
                            text += " ";
                        }
                    }
                    else if (History.Step.StepType == "serviceTask")
                    {
                        // Service tasks get no assignee text, only the start date label; other
                        // step types get just the date.
                        if (History.StartDate != null)
                        {
                            text += Strings.UI_STARTED_ON;
                            text += " ";
                        }
                    }
                    // The resulting text reads like "assigned to <users> started on <date>", with
                    // each part skipped when its data is missing.
                    if (History.StartDate != null)
                    {
                        text += Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(History.StartDate.Value);
                    }
                }
                else if (IsCompleted)
                {
                    // The submission's creator is preferred; without a submission, a "complete"
                    // step credits the instance initiator, while "terminate" and "interrupte" get
                    // fixed texts.
                    if (History.Submission != null)
                    {
                        text += Strings.UI_COMPLETED_BY + " ";
                        text += History.Submission.CreatedBy.ShortName;
                    }
                    else if (History.Status == "complete")
                    {
                        text += Strings.UI_COMPLETED_BY + " ";
                        text += MainInstance.Initiator.ShortName;
                    }
                    else if (History.Status == "terminate")
                    {
                        text += Strings.UI_TASK_TERMINATED;
                    }
                    else if (History.Status == "interrupte")
                    {
                        text += Strings.UI_TASK_INTERRUPTED;
                    }
                    // The formatted finish date is appended after a label whenever one exists, for
                    // every completed status.
                    if (History.Finishdate != null)
                    {
                        text += " ";
                        text += Strings.UI_STARTED_ON;
                        text += " ";
                        text += Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(History.Finishdate.Value);
                    }
                }
                return text;
            }
        }
        // Description

        // Comment
        public bool HasComment => History.Submission != null && !string.IsNullOrWhiteSpace(History.Submission.Comment);

        public string Comment
        {
            get
            {
                if (HasComment)
                {
                    return History.Submission.Comment;
                }
                return "";
            }
        }
        // Comment

        public string IconStatus
        {
            get
            {
                // Maps the status to an icon key; statuses not listed, such as "assigned", give an
                // empty key.
                switch (History.Status)
                {
                    case "running":
                    case "waiting":
                        return "inprogress";
                    case "suspended":
                    case "tasksuspnd":
                        return "suspended";
                    case "terminate":
                        return "cancelled";
                    case "complete":
                        return "complete";
                    case "interrupte":
                        return "interrupted";
                    default:
                        return "";
                }
            }
        }

        // SubSteps
        public bool HasSubSteps => History.SubSteps != null && History.SubSteps.Count > 0;

        /// <summary>
        /// ToggleDetailButtonText is derived from ShowDetail, so its change is raised here too.
        /// </summary>
        public bool ShowDetail
        {
            get => _showDetail;
            set
            {
                _showDetail = value;
                RaisePropertyChanged(() => ShowDetail);
                RaisePropertyChanged(() => ToggleDetailButtonText);
            }
        }

        /// <summary>
        /// Each read of this property creates a new command; running it flips ShowDetail, which
        /// updates the button text.
        /// </summary>
        public ICommand ToggleDetailCommand => new MvxCommand(() =>
        {
            ShowDetail = !ShowDetail;
        });

        public string ToggleDetailButtonText
        {
            get
            {
                if (!ShowDetail)
                {
                    return Strings.UI_SHOW_MORE_DETAILS;
                }
                else
                {
                    return Strings.UI_SHOW_LESS_DETAILS;
                }
            }
        }
        // End of SubSteps

        // Viewing
        public bool IsViewingCurrentStep
        {
            get
            {
                // The step matches either by submission id or by the first worker resume's id;
                // only the first resume is checked.
                if (History.Submission != null && History.Submission.Id == CurrentSubmissionId)
                {
                    return true;
                }
                if (History.WorkerResumes != null && History.WorkerResumes.Count > 0 && History.WorkerResumes[0].ResumeId == CurrentResumeid)
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasViewRights
        {
            get
            {
                // The current user is identified by the Sid from the first form server settings,
                // and every ownership check below compares against it.
                string currentUserSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;

                // User has admin rights
                if (MainInstance.DataAdminRights == true)
                {
                    return true;
                }

                // User is the creator of the submission
                if (History.Submission != null)
                {
                    if (History.Submission.CreatedBy.Sid == currentUserSid)
                    {
                        return true;
                    }
                    // Any admin rights value on the team, or the team setting HideUninvolvedTasks,
                    // grants viewing of a submission the user didn't create.
                    if (History.Team != null &&
                        (History.Team.YourAdminRights.HasValue ||
                         History.Team.HasSetting(TeamSetting.HideUninvolvedTasks)))
                    {
                        return true;
                    }
                }
                // User is assigned for this task
                if (History.WorkerResumes != null && History.WorkerResumes.Count > 0)
                {
                    var workerResume = History.WorkerResumes[0];

                    // User owns this task
                    if (workerResume.Owner != null && workerResume.Owner.Sid == currentUserSid)
                    {
                        return true;
                    }

                    if (History.Team != null &&
                        (History.Team.YourAdminRights.HasValue ||
                         History.Team.HasSetting(TeamSetting.HideUninvolvedTasks)))
                    {
                        return true;
                    }

                    // Only when the first resume's Status is 1 or 5 is the approver list
                    // consulted; otherwise the user has no rights through approval.
                    if (workerResume.Status == 1 || workerResume.Status == 5)
                    {
                        // User is in approvers list
                        if (workerResume.Approvers != null)
                        {
                            // Approvers are a mixed list: a Team matches when the user is a
                            // member, a UserDC matches by Sid, and any other type never matches.
                            return workerResume.Approvers.Any(approver => 
                                approver is Obnevio.Mobile.Core.Model.BusinessLayer.Team && 
                                ((Obnevio.Mobile.Core.Model.BusinessLayer.Team)approver).HasMember(currentUserSid) ||
                                approver is UserDC && ((Obnevio.Mobile.Core.Network.Forms.DataContract.UserDC)approver).Sid == currentUserSid
                            );
                        }
                    }
                }
                return false;
            }
        }

        public void UpdateViewingStatus()
        {
            // Rights and the match are read once and reused; at most one of the two flags ends up
            // true.
            bool hasViewRights = HasViewRights;
            bool isViewingCurrentStep = IsViewingCurrentStep;
            // Only completed steps with a submission, or running steps with a worker resume, can
            // show a marker, and only for users with view rights; the matching step shows
            // "viewing" and the others show the view button.
            if (IsCompleted && History.Submission != null && hasViewRights)
            {
                ShouldShowViewing = isViewingCurrentStep;
                ShouldShowView = !isViewingCurrentStep;
            }
            else if (IsRunning && History.WorkerResumes != null && History.WorkerResumes.Count > 0 && HasViewRights)
            {
                ShouldShowViewing = isViewingCurrentStep;
                ShouldShowView = !isViewingCurrentStep;
            }
            else
            {
                ShouldShowViewing = false;
                ShouldShowView = false;
            }
        }

        public string ViewingString => Strings.UI_VIEWING;

        public bool ShouldShowViewing
        {
            get => _shouldShowViewing;
            set
            {
                _shouldShowViewing = value;
                RaisePropertyChanged(() => ShouldShowViewing);
            }
        }

        public string ViewString
        {
            get
            {
                // Running steps label the button as opening the task; all other steps label it as
                // a plain view.
                if(IsRunning)
                {
                    return Strings.UI_OPEN_TASK;
                }
                return Strings.UI_VIEW;
            }
        }
        public bool ShouldShowView
        {
            get => _shouldShowView;
            set
            {
                _shouldShowView = value;
                RaisePropertyChanged(() => ShouldShowView);
            }
        }

        // BackAction is the action to be performed before action view
        public Action BackAction { get; set; }

        /// <summary>
        /// Each read creates a new command. A submission is preferred over a worker resume; with
        /// neither, only BackAction runs. A missing instance ID is sent as 0.
        /// </summary>
        public ICommand ViewCommand => new MvxCommand(() =>
        {
            BackAction?.Invoke();

            if (History.Submission != null)
            {
                // Opens the submitted form read-only in detail terms, titled with this step's name
                // and tagged with this class's name as the requester.
                this.NavigatePublic<FormViewModel, FormViewModelParameter>(
                    new FormViewModelParameter()
                    {
                        MainInstanceId = MainInstance.ID.GetValueOrDefault(),
                        SubmissionId = History.Submission.Id,
                        DisableDetail = true,
                        Type = FormType.Submission,
                        Title = StepName,
                        RequestBy = GetType().Name
                    },
                    null
                );
            }
            else if (History.WorkerResumes != null && History.WorkerResumes.Count > 0)
            {
                // Without a submission, the first worker resume's form is opened instead, using
                // the same title and requester.
                this.NavigatePublic<FormViewModel, FormViewModelParameter>(
                    new FormViewModelParameter()
                    {
                        MainInstanceId = MainInstance.ID.GetValueOrDefault(),
                        ResumeId = History.WorkerResumes[0].ResumeId,
                        DisableDetail = true,
                        Type = FormType.WorkerResume,
                        Title = StepName,
                        RequestBy = GetType().Name
                    },
                    null
                );
            }
        });
        // End of Viewing
    }
}
