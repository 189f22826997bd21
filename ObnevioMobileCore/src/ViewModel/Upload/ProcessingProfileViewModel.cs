/*
 * Lets the user edit the processing profile of the active new document and apply it back to that
 * document. The constructor takes the document from INewDocumentManager and puts the profile that
 * ForkProfile returns for it into CurrentProfile. Picker dialogs and the Set methods change one
 * option of CurrentProfile at a time and set _changed. Save reads _changed to decide whether to
 * close at once or write the profile back, possibly after asking whether to keep it unsaved or
 * store it under a new name. Delete removes the profile and falls back to the one GetProfile(0)
 * returns.
 */
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class ProcessingProfileViewModel : ContentViewModel
    {
        /// <summary>
        /// The document being prepared, resolved once in the constructor; Save, SaveNewProfile and
        /// Delete assign the chosen profile to its Profile property.
        /// </summary>
        readonly NewDocument _newDocument;
        /// <summary>
        /// Backing field for CurrentProfile; every derived string and flag below reads through it,
        /// so it must be set before any of them is bound.
        /// </summary>
        ProcessingProfile _selectedProfile;
        /// <summary>
        /// Becomes true after any option or profile selection that actually differs from the
        /// current value; Save closes without touching the document while it is false.
        /// </summary>
        bool _changed;

        public string Title => Strings.UI_PROFILE_TITLE;
        public string ProfileSectionTitle => Strings.UI_PROFILE_SECTION_TITLE;
        public string ProfileHint => Strings.UI_PROFILE_HINT;
        public string AutoCropText => Strings.UI_PROFILE_AUTOCROP;
        public string ColorConversionText => Strings.UI_PROFILE_COLOR_CONVERSION;
        public string GenerateTextText => Strings.UI_PROFILE_GENERATE_TEXT;
        public string CompressionText => Strings.UI_PROFILE_COMPRESSION;
        public string BlurDetectionText => Strings.UI_PROFILE_BLUR_DETECTION;

        public ProcessingProfile CurrentProfile
        {
            get => _selectedProfile;
            // Raises change notifications for every property derived from the profile, so
            // replacing the whole profile refreshes the view in one step.
            set
            {
                _selectedProfile = value;
                RaisePropertyChanged(() => CurrentProfile);
                RaisePropertyChanged(() => CanDelete);
                RaisePropertyChanged(() => ProfileName);
                RaisePropertyChanged(() => AutoCropString);
                RaisePropertyChanged(() => ColorConversionString);
                RaisePropertyChanged(() => CompressionString);
                RaisePropertyChanged(() => GenerateTextString);
                RaisePropertyChanged(() => BlurDetectionString);
            }
        }

        public bool CanDelete => CurrentProfile.CanDelete;
        /// <summary>
        /// An Id of -1 marks a profile that has no stored entry; ShowOptionList and Save branch on
        /// this value.
        /// </summary>
        public bool IsUnsaved => CurrentProfile.Id == -1;
        public string ProfileName => CurrentProfile.Name;
        public string AutoCropString => CurrentProfile.GetAutoCropString();
        public string ColorConversionString => CurrentProfile.GetColorConversionString();
        public string CompressionString => CurrentProfile.GetCompressionString();
        public string GenerateTextString => CurrentProfile.GetGenerateTextString();
        public string BlurDetectionString => CurrentProfile.GetBlurDetectionString();

        /// <summary>
        /// Holds the summaries in the order GenerateText, AutoCrop, ColorConversion, Compression;
        /// the blur detection summary is not part of this array.
        /// </summary>
        public string[] SectionStrings => new string[] { GenerateTextString, AutoCropString, ColorConversionString, CompressionString };

        /// <summary>
        /// True only when image processing is not disabled in user settings and the processing
        /// manager reports IsImageProcessingEnabled as true.
        /// </summary>
        public bool IsImageProcessingAvailable
        {
            get
            {
                return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableImageProcessing 
                    && Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled;
            }
        }
        /// <summary>
        /// Depends only on the user setting, unlike the other two availability flags, which also
        /// need the processing manager or the feature switch.
        /// </summary>
        public bool IsCompressionAvailable
        {
            get
            {
                return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableImageProcessing;
            }
        }
        public bool IsBlurDetectionAvailable
        {
            get
            {
                return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().DisableImageProcessing
                    && Mvx.IoCProvider.Resolve<IFeatureSwitchService>().IsBlurDetectionEnabled;
            }
        }

        /// <summary>
        /// Each read of a command property builds a new MvxCommand around the same private method.
        /// </summary>
        public ICommand CancelCommand => new MvxCommand(Cancel);
        public ICommand SaveCommand => new MvxCommand(Save);
        public ICommand DeleteCommand => new MvxCommand(Delete);

        public ICommand ShowProfileListCommand => new MvxCommand(ShowProfileList);
        public ICommand ShowAutoCropListCommand => new MvxCommand(ShowAutoCropList);
        public ICommand ShowColorConversionListCommand => new MvxCommand(ShowColorConversionList);
        public ICommand ShowGenerateTextListCommand => new MvxCommand(ShowGenerateTextList);
        public ICommand ShowCompressionListCommand => new MvxCommand(ShowCompressionList);
        public ICommand ShowBlurDetectionListCommand => new MvxCommand(ShowBlurDetectionList);

        /// <summary>
        /// The navigation service defaults to null and is passed straight to the base class.
        /// </summary>
        public ProcessingProfileViewModel(IMvxNavigationService navService = null)
            : base(navService)
        {
            _newDocument = Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument;
            // The active document must already have a Profile here, since its value is handed to
            // ForkProfile before any member of this class can run.
            CurrentProfile = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().ForkProfile(_newDocument.Profile);
        }

        /// <summary>
        /// GenerateText is an int on the profile, so the value is stored without an enum cast,
        /// unlike the other setters.
        /// </summary>
        public void SetGenerateText(int value)
        {
            SetOption<string>(
                value,
                (profile, va) => profile.GenerateText = va,
                (profile) => profile.GenerateText,
                () => GenerateTextString);
        }

        public void SetAutoCrop(AutoCrop value)
        {
            SetOption<string>(
                (int)value,
                (profile, va) => profile.AutoCrop = (AutoCrop)va,
                (profile) => (int)profile.AutoCrop,
                () => AutoCropString);
        }

        public void SetColorConversion(ColorConversion value)
        {
            SetOption<string>(
                (int)value,
                (profile, va) => profile.ColorConversion = (ColorConversion)va,
                (profile) => (int)profile.ColorConversion,
                () => ColorConversionString);
        }

        public void SetBlurDetection(BlurDetection value)
        {
            SetOption<string>(
                (int)value,
                (profile, va) => profile.BlurDetection = (BlurDetection)va,
                (profile) => (int)profile.BlurDetection,
                () => BlurDetectionString);
        }

        public void SetCompression(Compression value)
        {
            SetOption<string>(
                (int)value,
                (profile, va) => profile.Compression = (Compression)va,
                (profile) => (int)profile.Compression,
                () => CompressionString);
        }

        /// <summary>
        /// Applies a value through the setValue delegate when it differs from what getValue reads,
        /// raises the single named property and marks the edit. Unlike ShowOptionList it writes to
        /// CurrentProfile itself whatever its Id is. For example, calling SetCompression with the
        /// value already stored returns at the first check, and _changed stays false.
        /// </summary>
        private void SetOption<T>(
            int value,
            System.Action<ProcessingProfile, int> setValue,
            System.Func<ProcessingProfile, int> getValue,
            System.Linq.Expressions.Expression<System.Func<T>> property)
        {
            if (value == getValue(CurrentProfile))
            {
                return;
            }

            setValue(CurrentProfile, value);
            // Only the one summary string is announced here, because the profile object itself is
            // unchanged and CurrentProfile's setter does not run.
            RaisePropertyChanged(property);
            _changed = true;
        }

        void Cancel()
        {
            // Closes without assigning anything, so edits made in this view never reach the
            // document.
            OnCloseView(false, false);
        }

        void Save()
        {
            // With no real change the document keeps its existing profile.
            if (!_changed)
            {
                OnCloseView(false, false);
                return;
            }

            // A stored profile (Id not -1) is always applied directly; an unsaved one is applied
            // directly only when the user setting allows unsaved profiles, otherwise the user must
            // choose.
            if (!IsUnsaved || Mvx.IoCProvider.Resolve<IUserSettingsManager>().UseUnsavedProcessingProfile)
            {
                _newDocument.Profile = CurrentProfile;
                _newDocument.NotifyProfileUpdated();
                OnCloseView(false, false);
                return;
            }

            // The two items are read by position in the callback: index 0 applies the profile
            // unsaved, and any other index starts the naming flow.
            DialogViewPresenter.ShowDialog(new TextRadioListDialogViewModel
            {
                Title = Strings.UI_PROFILE_UNSAVED_TITLE,
                Items = new System.Collections.Generic.List<ListPickerDialogItem>
                {
                    new ListPickerDialogItem
                    {
                        ItemText = Strings.UI_PROFILE_USE_UNSAVED,
                    },
                    new ListPickerDialogItem
                    {
                        ItemText = Strings.UI_PROFILE_SAVE_NEW,
                    }
                }
            }, result =>
            {
                // Cancelling leaves the view open with the edits kept.
                if (result.IsCanceled)
                {
                    return;
                }
                if (result.SelectedIndex == 0)
                {
                    _newDocument.Profile = CurrentProfile;
                    _newDocument.NotifyProfileUpdated();
                    OnCloseView(false, false);
                }
                else
                {
                    SaveNewProfile();
                }
            });
        }

        /// <summary>
        /// Prompts for a profile name and stores CurrentProfile under it, calling itself again
        /// until the user enters a free name or cancels.
        /// </summary>
        void SaveNewProfile(string suggestedName = "")
        {
            // The first call has no name, so a suggestion built from the default profile name is
            // used as the initial text.
            if (string.IsNullOrEmpty(suggestedName))
            {
                suggestedName = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().GetSuggestedProfileName(Strings.UI_PROFILE_DEFAULT_PROFILE_NAME);
            }

            DialogViewPresenter.ShowDialog(new TextboxDialogViewModel
            {
                Title = Strings.UI_PROFILE_SAVE_PROFILE_TITLE,
                Hint = Strings.UI_PROFILE_SAVE_HINT,
                Text = suggestedName,
                EmptyErrorMessage = Strings.MSG_EMPTY_PROFILE_NAME
            }, result =>
            {
                // A null result is treated like a cancel, leaving the view open and the profile
                // unsaved.
                if (result == null || result.IsCanceled)
                {
                    return;
                }
                // The name is free only when the manager hands back the same text it was given. A
                // different return value is the alternative it suggests, and it becomes the
                // prefilled text of the next prompt.
                string name = Mvx.IoCProvider.Resolve<IProcessingProfileManager>()
                        .GetSuggestedProfileName(result.Text);
                if (name == result.Text)
                {
                    // The new Id comes from the hash of CreateTime, which also replaces the -1
                    // marker, so IsUnsaved turns false for this profile.
                    CurrentProfile.Id = CurrentProfile.CreateTime.GetHashCode();
                    CurrentProfile.Name = result.Text;
                    // Only ProfileName is raised, because the profile object stays the same and
                    // the CurrentProfile setter is not used.
                    RaisePropertyChanged(() => ProfileName);
                    // The profile is stored before it is assigned to the document and the view
                    // closes, so the document refers to a profile that has an entry.
                    Mvx.IoCProvider.Resolve<IProcessingProfileManager>().SaveProfile(CurrentProfile, false);
                    _newDocument.Profile = CurrentProfile;
                    _newDocument.NotifyProfileUpdated();
                    OnCloseView(false, false);
                }
                else
                {
                    // The new prompt is opened before the error message is shown, with the
                    // suggested name already in its text box.
                    SaveNewProfile(name);
                    ShowError(Strings.MSG_PROFILE_EXIST);
                }
            });
        }

        void Delete()
        {
            // The command can run even when the profile does not allow deletion, so the check is
            // repeated here.
            if (!CanDelete)
            {
                return;
            }

            DialogViewPresenter.ShowDialog(new MessageDialogViewModel
            {
                Title = Strings.UI_DELETE_PROFILE_DIALOG_TITLE,
                Message = string.Format(Strings.MSG_DELETE_PROFILE, ProfileName)
            }, (result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                Mvx.IoCProvider.Resolve<IProcessingProfileManager>().DeleteProfile(CurrentProfile.Id);
                // After deletion the view switches to the profile with Id 0 and assigns it to the
                // document straight away. _changed is not set, and the view stays open.
                CurrentProfile = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().GetProfile(0);
                _newDocument.Profile = CurrentProfile;
            });
        }

        void ShowProfileList()
        {
            // Captured once and indexed by the selected position in the callback, so the dialog
            // items built below must come out in this same order.
            var profiles = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().SelectableProfiles;
            DialogViewPresenter.ShowDialog(
                new TextDetailListPickerDialogViewModel
                {
                    Items = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().SelectableProfiles.Select(p => new TextDetailListPickerDialogItem
                    {
                        ItemText = p.Name,
                        ItemDetail = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().GetProcessingProfileDescription(p.Id)
                    }).ToList(),
                    Title = ProfileHint
                }, result =>
                  {
                      // A pick only counts when it is not cancelled and differs, by the !=
                      // operator, from the current profile. Going through the CurrentProfile
                      // setter then refreshes every derived property.
                      if (!result.IsCanceled && CurrentProfile != profiles[result.SelectedIndex])
                      {
                          CurrentProfile = profiles[result.SelectedIndex];
                          _changed = true;
                      }
                  });
        }

        /// <summary>
        /// Shows one picker whose item positions are the option's integer values. The selected
        /// index is written straight into the profile, so the list order must match the values from
        /// 0 upward. For example, picking the third entry stores (AutoCrop)2. The item that matches
        /// getValue is marked as selected.
        /// </summary>
        private void ShowOptionList<T>(
            string title,
            System.Collections.Generic.IEnumerable<string> items,
            System.Action<ProcessingProfile, int> setValue,
            System.Func<ProcessingProfile, int> getValue,
            System.Linq.Expressions.Expression<System.Func<T>> property)
        {
            DialogViewPresenter.ShowDialog(
                new TextListPickerDialogViewModel()
                {
                    Title = title,
                    Items = items.Select((item, index) => new ListPickerDialogItem()
                    {
                        ItemText = item,
                        IsSelected = getValue(CurrentProfile) == index
                    }).ToList()
                }, result =>
                {
                    // Choosing the entry that is already active, or cancelling, changes nothing
                    // and leaves _changed as it was.
                    if (result.IsCanceled || getValue(CurrentProfile) == result.SelectedIndex)
                    {
                        return;
                    }
                    // For a profile with an Id other than -1, the option is set on the profile
                    // ForkProfile returns, which then replaces CurrentProfile through its setter.
                    // An unsaved profile is edited in place, and only the affected property is
                    // raised.
                    if (CurrentProfile.Id != -1)
                    {
                        ProcessingProfile profile = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().ForkProfile(CurrentProfile);
                        setValue(profile, result.SelectedIndex);
                        CurrentProfile = profile;
                    }
                    else
                    {
                        setValue(CurrentProfile, result.SelectedIndex);
                        RaisePropertyChanged(property);
                    }

                    _changed = true;
                });
        }

        /// <summary>
        /// Same flow as the overload above, but each item carries a detail line taken from the
        /// pair's value, while the key is the item text.
        /// </summary>
        private void ShowOptionList<T>(
            string title,
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> items,
            System.Action<ProcessingProfile, int> setValue,
            System.Func<ProcessingProfile, int> getValue,
            System.Linq.Expressions.Expression<System.Func<T>> property)
        {
            DialogViewPresenter.ShowDialog(
                new TextDetailListPickerDialogViewModel()
                {
                    Title = title,
                    Items = items.Select((item, index) => new TextDetailListPickerDialogItem()
                    {
                        ItemText = item.Key,
                        ItemDetail = item.Value,
                        IsSelected = getValue(CurrentProfile) == index
                    }).ToList()
                }, result =>
                {
                    if (result.IsCanceled || getValue(CurrentProfile) == result.SelectedIndex)
                    {
                        return;
                    }
                    if (CurrentProfile.Id != -1)
                    {
                        ProcessingProfile profile = Mvx.IoCProvider.Resolve<IProcessingProfileManager>().ForkProfile(CurrentProfile);
                        setValue(profile, result.SelectedIndex);
                        CurrentProfile = profile;
                    }
                    else
                    {
                        setValue(CurrentProfile, result.SelectedIndex);
                        RaisePropertyChanged(property);
                    }

                    _changed = true;
                });
        }

        /// <summary>
        /// AutoCrop, BlurDetection and Compression use the option lists with descriptions, so their
        /// pickers go to the key/value overload.
        /// </summary>
        void ShowAutoCropList()
        {
            ShowOptionList<string>(
                AutoCropText,
                ProcessingProfile.GetAutoCropOptionsWithDescription(),
                (profile, i) => profile.AutoCrop = (AutoCrop)i,
                (profile) => (int)profile.AutoCrop,
                () => AutoCropString);
        }
        /// <summary>
        /// The colour conversion options are plain strings, so this uses the text-only picker
        /// overload.
        /// </summary>
        void ShowColorConversionList()
        {
            ShowOptionList<string>(
                ColorConversionText,
                ProcessingProfile.GetColorConversionOptions(),
                (profile, i) => profile.ColorConversion = (ColorConversion)i,
                (profile) => (int)profile.ColorConversion,
                () => ColorConversionString);
        }
        /// <summary>
        /// The picker index is stored unchanged in the GenerateText int, so index 0 means the first
        /// option in the list.
        /// </summary>
        void ShowGenerateTextList()
        {
            ShowOptionList<string>(
                GenerateTextText,
                ProcessingProfile.GetGenerateTextOptions(),
                (profile, i) => profile.GenerateText = i,
                (profile) => profile.GenerateText,
                () => GenerateTextString);
        }
        /// <summary>
        /// Reached from ShowBlurDetectionListCommand. The view decides whether to offer it, based
        /// on IsBlurDetectionAvailable.
        /// </summary>
        void ShowBlurDetectionList()
        {
            ShowOptionList<string>(
                BlurDetectionText,
                ProcessingProfile.GetBlurDetectionOptionsWithDescription(),
                (profile, i) => profile.BlurDetection = (BlurDetection)i,
                (profile) => (int)profile.BlurDetection,
                () => BlurDetectionString);
        }
        /// <summary>
        /// The list index is cast to Compression, so the option order must follow that enum's
        /// integer values.
        /// </summary>
        void ShowCompressionList()
        {
            ShowOptionList<string>(
                CompressionText,
                ProcessingProfile.GetCompressionOptionsWithDescription(),
                (profile, i) => profile.Compression = (Compression)i,
                (profile) => (int)profile.Compression,
                () => CompressionString);
        }
    }
}
