using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Settings
{
    public class AboutViewModel : HomeViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        private ContentViewModelParameter _parameter;

        public string Title
        {
            get
            {
                return Resources.Strings.UI_COPYRIGHT;
            }
        }

        public string Text { get; set; }

        public AboutViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            IsSettingHighlighted = true;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendFormat(Resources.Strings.UI_ABOUT_APP_VERSION_FORMATTER, Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Util.IDeviceUtil>().VersionString);
            builder.AppendLine();
            builder.AppendFormat(Resources.Strings.UI_ABOUT_ADD_ON_VERSION_FORMATTER, Mvx.IoCProvider.Resolve<IUserSettingsManager>().WSVersion);
            builder.AppendLine();
            builder.AppendLine();
            // The year is read once in the constructor, so an instance kept across New Year still
            // shows the year it was created in.
            builder.AppendFormat(Resources.Strings.UI_ABOUT_COPYRIGHT_FORMATTER, DateTime.Now.Year);
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine(Resources.Strings.UI_ABOUT_OBNEVIO_COPYRIGHT);
            builder.AppendLine();
            builder.AppendLine(Resources.Strings.UI_ABOUT_IMAGING_COPYRIGHT);
            builder.AppendLine();
            Text = builder.ToString();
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
