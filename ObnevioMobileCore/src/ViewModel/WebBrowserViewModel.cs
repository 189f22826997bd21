/*
 * Backs an in-app web browser screen. Prepare stores the navigation parameter, and Initialize then
 * uses its Url as both the starting and the current address. The view drives everything else: it
 * assigns LoadAction, GoBackAction and GoForwardAction so the bound commands reach the native web
 * control. It pushes page state back through Title, IsLoading, CanGoBack and CanGoForward, whose
 * setters raise change notifications for bindings. The back and forward captions come from the
 * shared string resources.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Windows.Input;
using static Obnevio.Mobile.Core.Resources.Strings;

namespace Obnevio.Mobile.Core.ViewModel
{
   
    public class WebBrowserViewModel : BaseViewModel, MvvmCross.ViewModels.IMvxViewModel<WebBrowserViewModel.Parameter>
    {
        
        public WebBrowserViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        private Parameter _parameter;
        private string _title;

        /// <summary>
        /// The navigation framework calls this before Initialize, which reads the stored parameter,
        /// so Initialize depends on this having run first.
        /// </summary>
        public void Prepare(WebBrowserViewModel.Parameter parameter)
        {
            _parameter = parameter;
        }

        public override async System.Threading.Tasks.Task Initialize()
        {
            
            await base.Initialize();
            // Runs only after the base initialization completes, so the base class is set up
            // before Url is assigned.
            OldInit(_parameter);
        }
        public void OldInit(WebBrowserViewModel.Parameter param)
        {
            // InitUrl keeps the first address, while the view may later change Url.
            Url = InitUrl = param.Url;
            
            // Url is an auto-property with no notification of its own, so this explicit raise is
            // what tells bindings the address is set.
            RaisePropertyChanged(() => Url);
        }

        public string InitUrl { get; set; }

        public string Url { get; set; }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }


        public class Parameter
        {
            public string Url { get; set; }
        }

        /// <summary>
        /// The view sets this. Each command below is a fresh MvxCommand that calls its action only
        /// when the action is non-null, so invoking a command before the view attaches does
        /// nothing.
        /// </summary>
        public System.Action LoadAction;
        public ICommand LoadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (LoadAction != null)
                    {
                        LoadAction();
                    }
                });
            }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                // The notification is raised on every assignment, even when the value is
                // unchanged.
                RaisePropertyChanged(() => IsLoading);
            }
        }

        private bool _canGoBack;
        public bool CanGoBack
        {
            get
            {
                return _canGoBack;
            }
            set
            {
                _canGoBack = value;
                RaisePropertyChanged(() => CanGoBack);
            }
        }

        private bool _canGoForward;
        public bool CanGoForward
        {
            get
            {
                return _canGoForward;
            }
            set
            {
                _canGoForward = value;
                RaisePropertyChanged(() => CanGoForward);
            }
        }

        public System.Action GoBackAction;
        public ICommand GoBackCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (GoBackAction != null)
                    {
                        GoBackAction();
                    }
                });
            }
        }

        public string GoBackLabel
        {
            get
            {
                return UI_BACK;
            }
        }

        public System.Action GoForwardAction;
        public ICommand GoForwardCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (GoForwardAction != null)
                    {
                        GoForwardAction();
                    }
                });
            }
        }


        public string GoForwardLabel
        {
            get
            {
                return UI_FORWARD;
            }
        }


    }
}
