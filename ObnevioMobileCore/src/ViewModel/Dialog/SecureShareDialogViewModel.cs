/*
 * Backs the secure-share dialog. The user enters recipients, a subject, a message, an expiry of 1
 * to 7 days and an optional password for the documents in ObservableDocumentEntryListing, and the
 * dialog sends them through ShareFilesWS. Pressing OK first runs the HasErrors checks, whose
 * getters also fill RecipientEmails and ShareExpirationNumber, and then asks
 * GetSecureShareReasonsWS for audit reasons. If reasons come back, an audit-reason dialog collects
 * a reason and a comment before ShareFiles runs; if none come back, ShareFiles runs at once. The
 * remove-file dialog edits the document listing and notifies listeners through ListingUpdated.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.SecureShare;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util.User_Interface;
using MvvmCross;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class SecureShareDialogViewModel : BaseDialogViewModel<SecureShareDialogResult>
    {
        /// <summary>
        /// Text form of the default expiry, which the picker shows and HasExpirationErrors parses
        /// back into ShareExpirationNumber; this constant and DefaultShareExpirationNumber must
        /// hold the same value, within 1 to 7.
        /// </summary>
        private const string DefaultShareExpiration = "7";
        private const int DefaultShareExpirationNumber = 7;
        /// <summary>
        /// Most recipients one share may carry; ExceedRecipientLimit turns true at 11 or more
        /// parsed addresses, and RecipientExceedLimitText puts this number into its message.
        /// </summary>
        public const int RECIPIENTLIMIT = 10;
        /// <summary>
        /// Reason map from the last reasons response, kept so the audit dialog's callback can look
        /// up the value for the chosen reason key.
        /// </summary>
        private Dictionary<string, object> _reasonList;

        public SecureShareDialogViewModel()
        {
            ShowOK = false;
            ShowCancel = false;
            Title = Strings.UI_SECURE_SHARE;
            OKText = Strings.UI_SEND;

            ShareExpiration = DefaultShareExpiration;
            ShareExpirationNumber = DefaultShareExpirationNumber;

            // Only iOS starts with the default text in the message box; elsewhere Message stays
            // null and ShareFiles sends DefaultMessage in its place.
            if (PlatformType.iOS == BaseApp.Platform)
            {
                Message = DefaultMessage;
            }
        }

        /// <summary>
        /// Raw recipient text as typed, which may hold several addresses separated by commas or
        /// semicolons; HasEmailErrors parses it into RecipientEmails.
        /// </summary>
        public string Email { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Expiry as bound text; HasExpirationErrors parses it into ShareExpirationNumber, and that
        /// number is what the request sends.
        /// </summary>
        public string ShareExpiration { get; set; }

        public string Password { get; set; }

        public string PasswordConfirmation { get; set; }

        public int ShareExpirationNumber { get; set; }

        public bool IsUsingPassword { get; set; }

        /// <summary>
        /// Documents to share; their entry ids become docIds in the request, and an empty list
        /// blocks both OKEnabled and HasErrors.
        /// </summary>
        public ObservableCollection<Entry> ObservableDocumentEntryListing { get; set; } = new ObservableCollection<Entry>();

        /// <summary>
        /// Quick enablement check for the send button. The full validation, including address
        /// parsing and the expiry range, runs only in HasErrors when OK is pressed. This property
        /// is raised again after a document is removed, because it depends on the listing count.
        /// </summary>
        public override bool OKEnabled => !HasDocumentListError && !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Subject) && (!IsUsingPassword || (!string.IsNullOrEmpty(Password) || !string.IsNullOrEmpty(PasswordConfirmation)));

        /// <summary>
        /// Filled from the audit dialog; when the server returns no reasons, this stays empty and
        /// AuditReasonId stays 0.
        /// </summary>
        public string AuditComments { get; set; } = "";

        public int AuditReasonId { get; set; }

        public string DefaultMessage { get; set; } = Strings.UI_SECURE_SHARE_DEFAULT_MSG;

        /// <summary>
        /// Sent as auditEventType when asking the server for secure-share audit reasons.
        /// </summary>
        private int ExportReasonID => 32;

        public string EmailLabelText => Strings.UI_TO_TITLE;

        public string EmailFieldErrorText => Strings.UI_EMAIL_ERROR;

        public string RecipientExceedLimitText => string.Format(Strings.UI_RECIPIENT_EXCEEED_LIMIT_ERROR, RECIPIENTLIMIT);

        public string SubjectLabelText => Strings.UI_SUBJECT_TITLE;

        public string SubjectFieldErrorText => Strings.UI_SUBJECT_ERROR;

        public string MessageLabelText => Strings.UI_MESSAGE_TITLE;

        public string ExpirationLabelText => Strings.UI_SHARE_EXPIRATION_TITLE;

        public string DaysLabelText => Strings.UI_SHARE_DAYS;

        public string SetPasswordLabelText => Strings.UI_SET_PASSWORD_TITLE;

        public string PasswordLabelText => Strings.UI_PASSWORD;

        public string ConfirmPasswordLabelText => Strings.UI_CONFIRM_PASSWORD_SS;

        public string PasswordFieldErrorText => Strings.UI_PASSWORD_ERROR;

        public string DocumentNameLabelText => Strings.UI_DOCUMENT_NAME;

        public string SendButtonText => Strings.UI_SEND;

        public string CancelButtonText => Strings.UI_CANCEL;

        public string EmailSuccessfulText => Strings.UI_SECURE_SHARE_SUCCESS;

        public event EventHandler ListingUpdated;

        /// <summary>
        /// Does not call base.OK, so pressing OK does not close the dialog here; it closes only
        /// from ShareFiles once sending is done.
        /// </summary>
        protected override void OK()
        {
            // HasErrors must run before sending, because its getters set RecipientEmails and
            // ShareExpirationNumber, which ShareFiles puts into the request. The checks
            // short-circuit, so those values are complete only when HasErrors is false.
            if (HasErrors)
            {
                return;
            }

            var webservice = new GetSecureShareReasonsWS
            {
                RequestData = new GetSecureShareReasonsRequest
                {
                    repository = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName,
                    auditEventType = ExportReasonID,
                },
            };

            // The callback is attached before Send so that the response is handled when it
            // arrives.
            webservice.AddResponseCallback(HandleSecureShareReasonResponse);

            webservice.Send();
        }

        public void HandleSecureShareReasonResponse(IWebService<GetSecureShareReasonsResponse> result)
        {
            // A missing or failed response goes to HandleErrorResponse, and no share request is
            // made.
            if (result == null || result.HasError || result.ResponseData == null)
            {
                HandleErrorResponse();
                return;
            }

            // With no reasons to pick from, the audit step is skipped and the share is sent with
            // an empty comment and reason id 0.
            if (result.ResponseData.reasons == null || result.ResponseData.reasons.Count == 0)
            {
                HandleNoReasons();
                return;
            }
            _reasonList = result.ResponseData.reasons;
            // Numbers the reason keys in enumeration order for the picker, e.g. keys A and B
            // become 0→A and 1→B; the full map stays in _reasonList for the later value lookup.
            var reasons = new Dictionary<int, string>();
            int i = 0;
            foreach (var reason in result.ResponseData.reasons)
            {
                reasons.Add(i++, reason.Key);
            }
            HandleAuditReasons(reasons);
        }

        public void HandleAuditReasons(Dictionary<int, string> reasons)
        {
            var dialog = new AuditReasonDialogViewModel(reasons
                                                        , Strings.UI_SECURE_SHARE_AUDIT_TITLE);

            // The share runs only when the audit dialog returns a result that is not cancelled; on
            // cancel the share dialog stays open and nothing is sent.
            DialogViewPresenter.ShowDialog<AuditReasonDialogResult>(dialog, async (res) =>
            {
                if (res != null && !res.IsCanceled)
                {
                    // The server's value for the chosen reason is parsed as an integer id, e.g. a
                    // value of 5 gives AuditReasonId 5; a value that does not parse leaves the id
                    // at 0.
                    int.TryParse(_reasonList[res.AuditReason.Value].ToString(), out var audiReasonId);
                    AuditReasonId = audiReasonId;
                    AuditComments = res.AuditComment;
                    await ShareFiles();
                }
            });
        }

        private async void HandleNoReasons()
        {
            await ShareFiles();
        }

        private void HandleErrorResponse()
        {
        }

        /// <summary>
        /// Entry ids of the listed documents in listing order, read fresh on each access.
        /// </summary>
        private int[] DocumentIDList => ObservableDocumentEntryListing.Select(e => e.Entity.EntryID).ToArray();

        public string[] RecipientEmails { get; set; }

        /// <summary>
        /// Sender and customer come from the last login profile; with no profile both are null,
        /// HasErrors stays true, and nothing can be sent.
        /// </summary>
        public string SenderEmail => Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile?.CustomerEmail;

        public string CustomerId => Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile?.CustomerId;

        /// <summary>
        /// Accepts a string only when MailAddress parses it and the parsed address equals the input
        /// exactly. A display-name form with angle brackets therefore fails even though it parses,
        /// and null, empty or malformed input throws inside and yields false.
        /// </summary>
        public bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Splits on commas and semicolons, trims spaces, skips empty pieces and returns the valid
        /// addresses. It returns null when the input is null or empty or when any piece is not a
        /// bare valid address. For example, two valid addresses joined by a semicolon with a
        /// trailing comma give a two-item list, while one bad piece makes the whole result null.
        /// </summary>
        public List<string> ParseRecipientEmails(string rawEmailList)
        {
            var recipientEmailList = new List<string>();
            if (string.IsNullOrEmpty(rawEmailList))
            {
                return null;
            }
            var emailList = rawEmailList.Split(new[] { ',', ';' }).ToList();

            foreach (var email in emailList)
            {
                // Only spaces are trimmed; a tab or line break around an address stays, and the
                // exact comparison in IsValidEmail then fails.
                var trimemail = email.Trim(' ');
                if (!string.IsNullOrEmpty(trimemail))
                {
                    if (IsValidEmail(trimemail))
                    {
                        recipientEmailList.Add(trimemail);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            // Input made only of separators and spaces gives an empty list rather than null, and
            // HasEmailErrors counts that as valid.
            return recipientEmailList;
        }

        public bool ExceedRecipientLimit
        {
            get
            {
                return RecipientEmails != null && RecipientEmails.Length > RECIPIENTLIMIT;
            }
        }

        /// <summary>
        /// Side effect: each read reparses Email and overwrites RecipientEmails, which
        /// ExceedRecipientLimit and ShareFiles then use.
        /// </summary>
        public bool HasEmailErrors
        {
            get
            {
                RecipientEmails = ParseRecipientEmails(Email)?.ToArray();
                return RecipientEmails == null;
            }
        }

        public bool HasSubjectErrors => string.IsNullOrEmpty(Subject);

        /// <summary>
        /// Side effect: each read reparses ShareExpiration into ShareExpirationNumber. Text that is
        /// not a number parses to 0 and counts as an error, as does any value above 7.
        /// </summary>
        public bool HasExpirationErrors
        {
            get
            {
                int.TryParse(ShareExpiration, out var temp);
                ShareExpirationNumber = temp;
                return ShareExpirationNumber < 1 || ShareExpirationNumber > 7;
            }
        }

        /// <summary>
        /// A mismatch counts only once the confirmation is non-null; an empty password is caught
        /// separately by PasswordIsEmpty.
        /// </summary>
        public bool HasPasswordErrors => IsUsingPassword && Password != PasswordConfirmation && PasswordConfirmation != null;

        public bool HasDocumentListError => ObservableDocumentEntryListing == null || ObservableDocumentEntryListing.Count == 0;

        public bool PasswordIsEmpty => IsUsingPassword && (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(PasswordConfirmation));

        /// <summary>
        /// Evaluated left to right with short-circuiting, so HasEmailErrors always runs first, and
        /// HasExpirationErrors runs only when the email and subject checks pass.
        /// </summary>
        public bool HasErrors => HasEmailErrors || HasSubjectErrors || HasExpirationErrors || HasPasswordErrors || PasswordIsEmpty || string.IsNullOrEmpty(CustomerId) || string.IsNullOrEmpty(SenderEmail) || HasDocumentListError || ExceedRecipientLimit;

        public ICommand ShowExpirationPickerCommand => new MvxCommand(ShowExpirationPicker);

        /// <summary>
        /// Offers expiry texts "1" to "7" with ItemIds 0 to 6 and marks the one equal to
        /// ShareExpiration. Picking one writes its text back to ShareExpiration, which
        /// HasExpirationErrors parses on the next OK.
        /// </summary>
        public void ShowExpirationPicker()
        {
            var dialogItems = new List<ListPickerDialogItem>();

            dialogItems.AddRange(Enumerable.Range(1, 7).Select((r, i) =>
                                                                new ListPickerDialogItem
                                                                {
                                                                    ItemText = r.ToString(),
                                                                    ItemId = i,
                                                                    IsSelected = ShareExpiration == r.ToString(),
                                                                }));

            ISliderListPicker picker = Mvx.IoCProvider.Resolve<ISliderListPicker>();

            picker.SelectedItem = dialogItems.FirstOrDefault(x => x.ItemText == ShareExpiration);
            picker.SelectedIndex = picker.SelectedItem.ItemId;

            var dialog = picker.GetListPicker();

            dialog.Title = Strings.UI_SECURE_SHARE;
            dialog.Items = dialogItems;
            dialog.Style = DialogStyle.Bottom;
            dialog.ShowOK = true;

            DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(dialog,
                                                                                            (result) =>
                                                                                            {
                                                                                                // A cancelled picker leaves the current expiry
                                                                                                // unchanged.
                                                                                                if (!result.IsCanceled)
                                                                                                {
                                                                                                    ShareExpiration = result.SelectedItem.ItemText;
                                                                                                    RaisePropertyChanged(() => ShareExpiration);
                                                                                                }
                                                                                            });
        }

        public ICommand ShareFilesCommand => new MvxAsyncCommand(ShareFiles);

        /// <summary>
        /// Sends the share request with the values gathered by HasErrors and the audit step,
        /// showing a progress dialog while the call runs.
        /// </summary>
        public async Task ShareFiles()
        {
            var progressToken = ShowProgressDialog();

            // The request uses RecipientEmails and ShareExpirationNumber as HasErrors last set
            // them, an empty password when IsUsingPassword is false, and DefaultMessage when
            // Message is null.
            var result = await new ShareFilesWS(CustomerId) //// send email
            {
                RequestData = new ShareFileRequest
                {
                    docIds = DocumentIDList,
                    expirationInDays = ShareExpirationNumber,
                    senderEmail = SenderEmail,
                    recipientEmails = RecipientEmails,
                    password = IsUsingPassword ? Password : "",
                    emailSubject = Subject,
                    emailBody = Message == null ? DefaultMessage : Message,
                    auditComments = AuditComments,
                    auditReasonId = AuditReasonId,
                },
            }.SendAsync();

            CloseDialog(progressToken);

            // A false return from SendAsync takes the completion path: the result is marked not
            // cancelled, the dialog closes, CallbackAction receives the result and the success
            // toast shows. A true return cancels the dialog.
            if (!result)
            {
                // Result may already exist from an earlier step; in that case it is reused and
                // only its IsCanceled flag is set.
                if (Result == null)
                {
                    Result = new SecureShareDialogResult();
                }

                Result.IsCanceled = false;

                CloseCommand.Execute(null);

                CallbackAction?.Invoke(Result);

                ShowToast(EmailSuccessfulText);
            }
            else
            {
                Cancel();
            }
        }

        public void OnListingUpdated()
        {
            ListingUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the first entry with this id, then raises OKEnabled because send enablement
        /// depends on the listing being non-empty.
        /// </summary>
        public void RemoveEntrybyEntryId(int entryId)
        {
            var entry = ObservableDocumentEntryListing.FirstOrDefault(e => e.Entity.EntryID == entryId);
            ObservableDocumentEntryListing.Remove(entry);

            RaisePropertyChanged(() => OKEnabled);
            OnListingUpdated();
        }

        /// <summary>
        /// Asks for confirmation before removing a document; id is an entry id when isByEntryId is
        /// true and a position in the listing otherwise.
        /// </summary>
        public void ShowRemoveDialog(int id, bool isByEntryId = false)
        {
            var dialog = new MessageDialogViewModel
            {
                Title = BaseApp.GetString("UI_SECURE_SHARE_REMOVE_FILE_TITLE", ""),
                Message = BaseApp.GetString("UI_SECURE_SHARE_REMOVE_FILE_MSG", ""),
                ShowCancel = true,
                OKText = BaseApp.GetString("UI_REMOVE", ""),
            };

            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog<MessageDialogResult>(dialog,
                                                                                              (result) =>
                                                                                              {
                                                                                                  if (!result.IsCanceled)
                                                                                                  {
                                                                                                      if (isByEntryId)
                                                                                                      {
                                                                                                          RemoveEntrybyEntryId(id);
                                                                                                          OnListingUpdated();
                                                                                                      }
                                                                                                      else
                                                                                                      {
                                                                                                          // Removal by position raises OKEnabled but does not
                                                                                                          // raise ListingUpdated.
                                                                                                          ObservableDocumentEntryListing.RemoveAt(id);
                                                                                                          RaisePropertyChanged(() => OKEnabled);
                                                                                                      }
                                                                                                  }
                                                                                              });
        }
    }
}
