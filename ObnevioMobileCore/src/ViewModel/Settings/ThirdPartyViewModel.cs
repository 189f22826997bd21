using MvvmCross.Navigation;
using Obnevio.Mobile.Core.Resources;
using System.Threading.Tasks;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;

namespace Obnevio.Mobile.Core.ViewModel.Settings
{
    /// <summary>
    /// Third party viewmodel
    /// </summary>
    public class ThirdPartyViewModel : WebViewModel, IMvxViewModel<ContentViewModelParameter>
    {
        private ContentViewModelParameter _parameter;

        public string Title
        {
            get
            {
                return Strings.UI_THIRD_PARTY;
            }
        }

        public override string InitialUrl
        {
            get
            {
                // GetLocalFullUrl turns this relative path into a full local URL, so the page
                // loads from files bundled with the app.
                return GetLocalFullUrl("ThirdParty/copyrights.html");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService">MvvmCross navigation service.</param>.
        public ThirdPartyViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // Set in the constructor, before Prepare or Initialize run.
            IsSettingHighlighted = true;
        }     
        
        public void Prepare(ContentViewModelParameter parameter)
        {
            _parameter = parameter;
        }        

        public override async Task Initialize()
        {
            OldInit(_parameter);
        }
    }
}
