/*
 * Bindable model for one menu header row. Its computed properties read login state, culture and
 * server context from the IoC container on every access. Only IndicationNumber raises change
 * notifications, for its two derived properties; the other properties are recomputed only when a
 * binding re-reads them.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.ViewModels;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class MenuHeaderItem : MvxViewModel
    {
        public ICommand Command { get; set; }
        public MenuHeaderType Type { get; set; }
        public string Title { get; set; }
        public string ChangeText => Strings.UI_CHANGE;
        private int _indicationNumber;

        public int IndicationNumber 
        {
            get => _indicationNumber;
            set
            {
                _indicationNumber = value;
                // The setter raises change notifications for CountText and ShouldShowTaskCount,
                // since those properties have no setters of their own.
                RaisePropertyChanged(() => CountText);
                RaisePropertyChanged(() => ShouldShowTaskCount);
            }
        }

        /// <summary>
        /// True for logout and repository rows while not logged in.
        /// </summary>
        public bool LogOutColorState => (Type == MenuHeaderType.Logout || Type == MenuHeaderType.Repository) && !IsLoggedIn;

        /// <summary>
        /// Formatted with N0 in the app culture; for example, 1234 becomes "1,234" in an English
        /// culture.
        /// </summary>
        public string CountText => IndicationNumber.ToString("N0", Mvx.IoCProvider.Resolve<ICultureInfoUtil>().GetCultureInfo());
        public bool ShouldShowTaskCount => IndicationNumber > 0;
        public bool IsForms { get; set; }
        public string Repository { get; set; }
        public string FormServer { get; set; }

        /// <summary>
        /// A form row counts as logged in with a form login, a non-form row with a repository
        /// login, and any row when IsPA is set.
        /// </summary>
        public bool IsLoggedIn => 
            (IsForms && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn) || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA || (!IsForms && Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn);

        /// <summary>
        /// Shown only with more than one repository, a non-blank current repository name, and a
        /// last login that was not public access.
        /// </summary>
        public bool ShouldShowChangeRepoButton =>
            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.Keys.Count > 1 && !string.IsNullOrWhiteSpace(Repository) && Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.LoginType != (int)ObnevioLoginType.PublicAccess;
    }
}
