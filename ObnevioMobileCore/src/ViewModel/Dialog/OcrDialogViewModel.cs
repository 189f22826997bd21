/*
 * Backs a dialog where the user chooses no OCR, on-device OCR or server OCR, plus a recognition
 * language for the chosen mode. The three mode commands keep the DoOcr flags mutually exclusive.
 * The language picker opens a TextListPickerDialogViewModel whose ItemIds are indexes into the
 * local list from IOcrUtil or the server list from ProcessingProfile. The language last confirmed
 * in each mode is kept by display name in static fields, and the constructor uses it to preselect
 * that language in the next dialog. OK records the current name there and then builds an
 * OcrDialogResult holding the flags, the index and the name.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class OcrDialogViewModel : BaseDialogViewModel<OcrDialogResult>
    {
        #region Public Properties

        /// <summary> Gets the text for skipping OCR. </summary>
        public string NoneText { get { return Strings.UI_NONE; } }
        /// <summary> Gets the text for OCRing the text. </summary>
        public string OcrText { get { return Strings.UI_PROFILE_GENERATE_TEXT_SUMMARY; } }
        /// <summary> Gets the action text if user wants to OCR the text now. </summary>
        public string OcrNowText { get { return Strings.UI_OCR_NOW; } }
        /// <summary> Gets the action text if user wants to OCR the text later. </summary>
        public string OcrLaterText { get { return Strings.UI_OCR_LATER; } }
        /// <summary> Gets or sets whether to skip OCR. </summary>
        public bool DoOcrNone { get; set; }
        /// <summary> Gets or sets whether to OCR text locally. </summary>
        public bool DoOcrLocal { get; set; }
        /// <summary> Gets or sets whether to OCR text server side. </summary>
        public bool DoOcrServer { get; set; }
        /// <summary>
        /// Resolved from IUserSettingsManager on every access, so it follows login changes while
        /// the dialog is open.
        /// </summary>
        public bool IsRepoLoggedIn => MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;
        public bool ShouldShowOcrServerButton => IsRepoLoggedIn;
        /// <summary> Gets the string describes what language the text is being OCRd in. </summary>
        public string OcrLanguageText
        {
            get
            {
                // Local mode wins if both flags were set directly; with neither set the text is
                // empty.
                if (DoOcrLocal)
                {
                    return LocalOcrLanguage;
                }
                else if (DoOcrServer)
                {
                    return ServerOcrLanguage;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string LocalOcrLanguage
        {
            get
            {
                // The stored index is range-checked because it may be -1 from the constructor or
                // out of range for a list that has changed; either case gives an empty string.
                if (!HaveLocalOcrLanguages || _localOcrSelectedLanguageId < 0 || _localOcrSelectedLanguageId >= LocalOcrLanguages.Count)
                {
                    return string.Empty;
                }
                return LocalOcrLanguages[_localOcrSelectedLanguageId].DisplayName;
            }
        }
        public string ServerOcrLanguage
        {
            get
            {
                if (!HaveServerOcrLanguages || _serverOcrSelectedLanguageId < 0 || _serverOcrSelectedLanguageId >= ServerOcrLanguages.Count)
                {
                    return string.Empty;
                }
                return ServerOcrLanguages[_serverOcrSelectedLanguageId];
            }
        }
        public bool HaveLocalOcrLanguages
        {
            get
            {
                return LocalOcrLanguages != null && LocalOcrLanguages.Count > 0;
            }
        }
        public bool HaveServerOcrLanguages
        {
            get
            {
                return ServerOcrLanguages != null && ServerOcrLanguages.Count > 0;
            }
        }

        public IReadOnlyList<ILanguage> LocalOcrLanguages => _ocrUtil.AvailableRecognizerLanguages;
        /// <summary>
        /// When logged in the server list is ProcessingProfile.AvailableLanguages, otherwise
        /// AllAvailableLanguages; _serverOcrSelectedLanguageId indexes whichever list is current
        /// when it is read.
        /// </summary>
        public List<string> ServerOcrLanguages => IsRepoLoggedIn ? ProcessingProfile.AvailableLanguages : ProcessingProfile.AllAvailableLanguages;

        public List<ListPickerDialogItem> LocalOcrLanguageItems
        {
            get
            {
                if (LocalOcrLanguages == null)
                {
                    return null;
                }
                // ItemId is the list position, which the picker callback later stores as the
                // selected index.
                return LocalOcrLanguages.Select((language, i) => new ListPickerDialogItem
                {
                    ItemId = i,
                    ItemText = language.DisplayName
                })
                .ToList();
            }
        }
        public List<ListPickerDialogItem> ServerOcrLanguageItems
        {
            get
            {
                if (ServerOcrLanguages == null)
                {
                    return null;
                }
                return ServerOcrLanguages.Select((l, i) => new ListPickerDialogItem
                {
                    ItemId = i,
                    ItemText = l
                })
                .ToList();
            }
        }
        #endregion
        #region Commands

        public ICommand NoOcrCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoOcrNone = true;
                    // The chained assignment clears both other flags. OcrLanguageText is announced
                    // again because it depends on which flag is set.
                    DoOcrLocal = (DoOcrServer = false);
                    RaisePropertyChanged(() => OcrLanguageText);
                });
            }
        }
        public ICommand DoLocalOcrCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoOcrLocal = true;
                    DoOcrNone = (DoOcrServer = false);
                    RaisePropertyChanged(() => OcrLanguageText);
                });
            }
        }
        public ICommand DoServerOcrCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoOcrServer = true;
                    DoOcrNone = (DoOcrLocal = false);
                    RaisePropertyChanged(() => OcrLanguageText);
                });
            }
        }
        public ICommand PickOcrLanguageCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // With OCR off there is no language list to offer.
                    if (DoOcrNone)
                    {
                        return;
                    }
                    DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel()
                    {
                        Title = OcrText,
                        Items = DoOcrLocal ? LocalOcrLanguageItems : ServerOcrLanguageItems,
                    }, (result) =>
                    {
                        // A canceled pick keeps the previous index.
                        if (result.IsCanceled)
                        {
                            return;
                        }
                        // The mode is checked when the picker returns, so the ItemId is stored for
                        // whichever mode is active at that moment.
                        if (DoOcrLocal)
                        {
                            _localOcrSelectedLanguageId = result.SelectedItem.ItemId;
                        }
                        else if (DoOcrServer)
                        {
                            _serverOcrSelectedLanguageId = result.SelectedItem.ItemId;
                        }
                        RaisePropertyChanged(() => OcrLanguageText);
                    });
                });
            }
        }
        #endregion
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor can already read
        /// LocalOcrLanguages through this field.
        /// </summary>
        private readonly IOcrUtil _ocrUtil = MvvmCross.Mvx.IoCProvider.Resolve<IOcrUtil>();
        /// <summary>
        /// Static, so the last confirmed names are shared by every instance for the life of the
        /// process; each stays null until OK first runs in its mode.
        /// </summary>
        private static string _localOcrSelectedLanguage = null;
        private static string _serverOcrSelectedLanguage = null;
        private int _localOcrSelectedLanguageId;
        private int _serverOcrSelectedLanguageId;
        public OcrDialogViewModel()
        {
            // The remembered name is used if it is still in the list. Otherwise the current input
            // method's language is looked up, which yields -1 when absent and makes
            // LocalOcrLanguage empty. If there are no local languages or no input language, index
            // 0 is used.
            int index = LocalOcrLanguages.Select(l => l.DisplayName).ToList().IndexOf(_localOcrSelectedLanguage);
            if (index < 0)
            {
                _localOcrSelectedLanguageId = HaveLocalOcrLanguages && _ocrUtil.CurrentInputMethodLanguage != null
                    ? LocalOcrLanguages.Select(l => l.DisplayName).ToList().IndexOf(_ocrUtil.CurrentInputMethodLanguage.DisplayName)
                    : 0;
            }
            else
            {
                _localOcrSelectedLanguageId = index;
            }
            // IndexOf returns -1 for a null or missing remembered name, and Math.Max lifts that to
            // 0, the first server language.
            _serverOcrSelectedLanguageId = Math.Max(ServerOcrLanguages.IndexOf(_serverOcrSelectedLanguage), 0);
        }

        protected override void OK()
        {
            if (DoOcrLocal)
            {
                // The displayed name is stored rather than the index, so a later dialog can find
                // the language again by name.
                _localOcrSelectedLanguage = OcrLanguageText;
            }
            else if (DoOcrServer)
            {
                _serverOcrSelectedLanguage = OcrLanguageText;
            }
            // OcrLanguageSelectedId is -1 when neither OCR mode is chosen, and OcrLanguageSelected
            // is then empty.
            Result = new OcrDialogResult
            {
                DoOcrNone = DoOcrNone,
                DoOcrLocal = DoOcrLocal,
                DoOcrServer = DoOcrServer,
                OcrLanguageSelectedId = DoOcrLocal ? _localOcrSelectedLanguageId : (DoOcrServer ? _serverOcrSelectedLanguageId : -1),
                OcrLanguageSelected = OcrLanguageText
            };
            base.OK();
        }
    }
    /// <summary>
    /// Plain data returned to the OCR dialog's caller; the id and name are taken from the same
    /// mode.
    /// </summary>
    public class OcrDialogResult : BaseDialogResult
    {
        /// <summary> Gets or sets whether to skip OCR. </summary>
        public bool DoOcrNone { get; set; }
        /// <summary> Gets or sets whether to OCR text by local </summary>
        public bool DoOcrLocal { get; set; }
        /// <summary> Gets or sets whether to OCR text by server </summary>
        public bool DoOcrServer { get; set; }
        /// <summary> Gets or sets language selected </summary>
        public int OcrLanguageSelectedId { get; set; }
        /// <summary> Gets or sets language selected </summary>
        public string OcrLanguageSelected { get; set; }
    }
}
