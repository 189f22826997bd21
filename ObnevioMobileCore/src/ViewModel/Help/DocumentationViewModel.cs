/*
 * Shows the online help page, taking its start address from the device utility and highlighting
 * the settings entry. MvvmCross calls Prepare before Initialize, so the stored parameter is set by
 * the time base initialization finishes and it is handed to OldInit.
 */
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Help
{
    public class DocumentationViewModel : HomeViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        private ContentViewModelParameter _parameter;

        public DocumentationViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            IsSettingHighlighted = true;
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

        /// <summary>
        /// Resolved from the IoC container on every read rather than cached.
        /// </summary>
        public string InitialUrl => Mvx.IoCProvider.Resolve<IDeviceUtil>().OnlineHelpLink;
    }
}
