/*
 * Asks the user for an audit reason, chosen from a supplied dictionary of IDs to texts, plus a
 * free-text comment. ShowAuditReasons opens a text list picker. A pick that is not canceled stores
 * the chosen key, refreshes AuditReasonText and enables OK. OK returns the key, its text and the
 * comment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class AuditReasonDialogResult : BaseDialogResult
    {
        public KeyValuePair<int, string> AuditReason { get; set; }
        public string AuditComment { get; set; }
    }

    public class AuditReasonDialogViewModel : BaseDialogViewModel<AuditReasonDialogResult>
    {
        /// <summary>
        /// A key into AuditReasons, not a position. It starts at 0 whether or not 0 is a key.
        /// </summary>
        protected int _currentAuditReasonIndex = 0;

        public string AuditReasonString { get => Strings.UI_AUDIT_REASON; }
        public string AuditCommentString { get => Strings.UI_AUDIT_COMMENT; }

        public Dictionary<int, string> AuditReasons { get; private set; }

        public string AuditReasonText
        {
            get
            {
                // A key missing from the dictionary shows as an empty string.
                if (AuditReasons.ContainsKey(_currentAuditReasonIndex))
                {
                    return AuditReasons[_currentAuditReasonIndex];
                }

                return "";
            }
        }

        public string AuditCommentText { get; set; }

        public ICommand ShowAuditReasonsCommand
        {
            get
            {
                return new MvxCommand(ShowAuditReasons);
            }
        }

        public AuditReasonDialogViewModel(Dictionary<int, string> auditReasons, string title = null)
        {
            AuditReasons = auditReasons;
            AuditCommentText = "";
            // OK is only enabled after a reason has been picked.
            OKEnabled = false;
            Title = title ?? Strings.UI_AUDIT_TITLE;
        }

        private void ShowAuditReasons()
        {
            // With no reasons, no picker opens and OK stays disabled.
            if (AuditReasons.Count > 0)
            {
                DialogViewPresenter.ShowDialog(
                        new TextListPickerDialogViewModel()
                        {
                            Items = new List<ListPickerDialogItem>(AuditReasons.Select(kvp => new ListPickerDialogItem { ItemText = kvp.Value, ItemId = kvp.Key })),
                            Title = Strings.UI_AUDIT_REASON,
                        },
                        result =>
                        {
                            if (!result.IsCanceled)
                            {
                                // ItemId carries the dictionary key set when the picker items were
                                // built.
                                _currentAuditReasonIndex = result.SelectedItem.ItemId;
                                RaisePropertyChanged(() => AuditReasonText);
                                OKEnabled = true;
                            }
                        });
            }
        }

        protected override void OK()
        {
            // Pairs the stored key with its text, which is empty if the key is not in the
            // dictionary.
            Result = new AuditReasonDialogResult()
            {
                AuditReason = new KeyValuePair<int, string>(_currentAuditReasonIndex, AuditReasonText),
                AuditComment = AuditCommentText,
            };
            base.OK();
        }
    }
}
