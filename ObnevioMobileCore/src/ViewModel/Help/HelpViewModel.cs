/*
 * Backs the help menu, supplying a label for each item and commands that open the documentation
 * screen, the forum or website page, or a feedback email. As with the documentation screen,
 * Prepare stores the parameter that Initialize passes to OldInit once base initialization
 * completes. The device utility and email task are resolved from the IoC container when the view
 * model is created.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Email;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Help
{
    public class HelpViewModel : HomeViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        private ContentViewModelParameter _parameter;
        private readonly IDeviceUtil _deviceUtil = Mvx.IoCProvider.Resolve<IDeviceUtil>();

        private readonly IMvxComposeEmailTask _composeEmailTask =
            Mvx.IoCProvider.Resolve<IMvxComposeEmailTask>();
        
        public HelpViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        public void Prepare(ContentViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        public string Title => Strings.UI_HELP;

        public string SendFeedbackString => Strings.UI_SEND_FEEDBACK;

        public string GettingStartedString => Strings.UI_GETTING_STARTED;

        public string HowToString => Strings.UI_HOWTO;

        public string ForumString => Strings.UI_FORUM;

        public string ObnevioWebsiteString => "vendor.example";

        protected override void ViewModelDidDisappear()
        {
            OnCloseView(false, false);
        }

        /// <summary>
        /// Each read of a command property builds a new MvxCommand instance.
        /// </summary>
        public ICommand SendFeedbackCommand => new MvxCommand(ShowFeedback);


        public ICommand HowToCommand => new MvxCommand(
            () =>
            {
                // Opens documentation with a fresh parameter on the Help stack instead of
                // forwarding this screen's parameter.
                NavigatePublic<DocumentationViewModel, ContentViewModelParameter>(
                    new ContentViewModelParameter {StackType = ViewModelStackType.Help});
            });
        
        public ICommand ForumCommand => new MvxCommand(
            () =>
            {
                ShowWebPage(BaseApp.ObnevioForumWebsite);
            });

        public ICommand WebsiteCommand => new MvxCommand(
            () =>
            {
                ShowWebPage(BaseApp.ObnevioWebsite);
            });

        /// <summary>
        /// Overridden with no body, so the inherited help action does nothing on this screen.
        /// </summary>
        protected override void ShowHelp()
        {
        }

        protected virtual void ShowFeedback()
        {
            _composeEmailTask.ComposeEmail("feedback@vendor.example", null,
                Strings.UI_FEEDBACK, 
                string.Format(Strings.UI_FEEDBACK_TEMPLATE_HTML,
                    _deviceUtil.DeviceName, _deviceUtil.OsVersion), true);
        }
    }
}
