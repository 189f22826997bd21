/*
 * Shows the quick search options as toggles that read and write one flags value shared with the
 * search manager's current playground. SyncSearchOption copies that value into a local field and
 * notifies every toggle. Each Should property tests or changes one bit and writes the whole value
 * back to the playground. The toggle commands flip a property and raise its change notification.
 * Two more properties report whether the add-on offers the folder and annotation options, and the
 * rest supply localized labels.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;

using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Mvx = MvvmCross.Mvx;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class SearchListingOptionViewModel : ContentViewModel
    {
        /// <summary>
        /// Local copy of the playground's options. Each setter changes this copy and then writes it
        /// back, so the two stay equal as long as only this view model changes the value.
        /// </summary>
        private QuickSearchOption _option;
        public SearchListingOptionViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            SyncSearchOption();
        }
        public string SearchOptionTitle
        {
            get
            {
                return Strings.UI_SEARCH_OPTION_TITLE;
            }
        }

        /// <summary>
        /// Re-reads the options from the playground and notifies all five toggles. Call it when the
        /// playground may have been changed elsewhere, or the toggles keep showing the old copy.
        /// </summary>
        public void SyncSearchOption()
        {
            _option = Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.QuickSearchOption;
            RaisePropertyChanged(() => ShouldSearchText);
            RaisePropertyChanged(() => ShouldSearchField);
            RaisePropertyChanged(() => ShouldSearchName);
            RaisePropertyChanged(() => ShouldSearchAnnotation);
            RaisePropertyChanged(() => ShouldSearchWithInCurrentFolder);
        }

        public string SearchTextString
        {
            get
            {
                return Strings.UI_SEARCH_TEXT;
            }
        }
        public bool ShouldSearchText
        {
            get
            {
                // True when the Text bit is set. Any other bits in the value do not affect the
                // result.
                return (_option & QuickSearchOption.Text) > 0;
            }
            // The setter raises no change notification itself. The toggle command raises it after
            // flipping, so a direct set from code must notify on its own.
            set
            {
                if (value == true)
                {
                    _option = _option | QuickSearchOption.Text;
                }
                else
                {
                    // AND with the complement clears only this bit. If the value holds Text and
                    // Name, the result keeps Name alone.
                    _option = _option & (~QuickSearchOption.Text);
                }
                // The whole combined value is written, not just this bit, so the playground
                // receives the other toggles' current state as well.
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.QuickSearchOption = _option;
            }
        }
        public ICommand ToggleSearchTextCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The getter reads the bit, the setter stores the opposite, and the
                    // notification then updates the bound view. Pressing twice returns the value
                    // to where it started.
                    ShouldSearchText = !ShouldSearchText;
                    RaisePropertyChanged(() => ShouldSearchText);
                });
            }
        }

        public string SearchFieldString
        {
            get
            {
                return Strings.UI_SEARCH_FIELD;
            }
        }

        public bool ShouldSearchField
        {
            get
            {
                // Same bit test as for Text, applied to the Field flag.
                return (_option & QuickSearchOption.Field) > 0;
            }
            set
            {
                if (value == true)
                {
                    _option = _option | QuickSearchOption.Field;
                }
                else
                {
                    _option = _option & (~QuickSearchOption.Field);
                }
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.QuickSearchOption = _option;
            }
        }

        public ICommand ToggleSearchFieldCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldSearchField = !ShouldSearchField;
                    RaisePropertyChanged(() => ShouldSearchField);
                });
            }
        }

        public string SearchNameString
        {
            get
            {
                return Strings.UI_SEARCH_NAME;
            }
        }
        public bool ShouldSearchName
        {
            get
            {
                // Same bit test as for Text, applied to the Name flag.
                return (_option & QuickSearchOption.Name) > 0;
            }
            set
            {
                if (value == true)
                {
                    _option = _option | QuickSearchOption.Name;
                }
                else
                {
                    _option = _option & (~QuickSearchOption.Name);
                }
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.QuickSearchOption = _option;
            }
        }

        public ICommand ToggleSearchNameCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldSearchName = !ShouldSearchName;
                    RaisePropertyChanged(() => ShouldSearchName);
                });
            }
        }

        public string CancelText
        {
            get
            {
                return Strings.UI_CANCEL;
            }
        }

        public string SearchAnnotationString
        {
            get
            {
                return Strings.UI_SEARCH_ANNOTATION;
            }
        }
        public bool ShouldSearchAnnotation
        {
            get
            {
                // Same bit test as for Text, applied to the Annotation flag. Its toggle stays
                // readable even when ShouldShowSearchAnnotation hides it.
                return (_option & QuickSearchOption.Annotation) > 0;
            }
            set
            {
                if (value == true)
                {
                    _option = _option | QuickSearchOption.Annotation;
                }
                else
                {
                    _option = _option & (~QuickSearchOption.Annotation);
                }
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.QuickSearchOption = _option;
            }
        }

        public ICommand ToggleSearchAnnotationCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldSearchAnnotation = !ShouldSearchAnnotation;
                    RaisePropertyChanged(() => ShouldSearchAnnotation);
                });
            }
        }
        public string SearchWithInCurrentFolderString
        {
            get
            {
                return Strings.UI_SEARCH_CURRENT_FOLDER;
            }
        }
        public bool ShouldSearchWithInCurrentFolder
        {
            get
            {
                // Same bit test as for Text, applied to the CurrentFolder flag.
                return (_option & QuickSearchOption.CurrentFolder) > 0;
            }
            set
            {
                if (value == true)
                {
                    _option = _option | QuickSearchOption.CurrentFolder;
                }
                else
                {
                    _option = _option & (~QuickSearchOption.CurrentFolder);
                }
                Mvx.IoCProvider.Resolve<ISearchManager>().CurrentSearchPlayground.QuickSearchOption = _option;
            }
        }

        public ICommand ToggleSearchWithInFolderCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldSearchWithInCurrentFolder = !ShouldSearchWithInCurrentFolder;
                    RaisePropertyChanged(() => ShouldSearchWithInCurrentFolder);
                });
            }
        }

        /// <summary>
        /// Read from the user settings manager on every access. No change notification is raised
        /// for it, so a view sees a new value only when it reads the property again.
        /// </summary>
        public bool ShouldShowSearchWithinFolder
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasSearchWithinFolderFeature;
            }
        }

        public bool ShouldShowSearchAnnotation
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasSearchAnnotationFeature;
            }
        }

    }
}
