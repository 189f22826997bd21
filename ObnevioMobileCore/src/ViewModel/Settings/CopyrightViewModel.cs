using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Settings
{
    public class CopyrightViewModel : HomeViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        private ContentViewModelParameter _parameter;

        public string Title
        {
            get
            {
                return Resources.Strings.UI_COPYRIGHT;
            }
        }

        public string AboutHeaderText
        {
            get
            {
                return Resources.Strings.UI_ABOUT_CAP;
            }
        }

        public string CompanyText
        {
            get
            {
                return Resources.Strings.UI_COMPANY;
            }
        }

        public string Company
        {
            get
            {
                return "Obnevio";
            }
        }

        public string CopyrightText
        {
            get
            {
                return Resources.Strings.UI_COPYRIGHT;
            }
        }

        public string Copyright
        {
            get
            {
                // This is evaluated on every get, so it follows the device clock, but no change
                // notification is raised when the year rolls over.
                return DateTime.Now.Year.ToString();
            }
        }

        public CopyrightViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // The flag is set in the constructor, so it already holds before Prepare and
            // Initialize run.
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
    }
}
