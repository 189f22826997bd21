/*
 * Shows the read-only properties of one recycle-bin entry. Prepare stores the parameter, and
 * Initialize then copies each value into a string property and raises change notifications so
 * bound labels refresh. The Title properties give fixed localized captions for each value.
 */
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.RecycleBin
{
    public class RecycledItemPropertyViewModel : ContentViewModel, IMvxViewModel<RecycledItemParameter>
    {
        public string NameTitle => Strings.UI_NAME;
        public string EntryIdTitle => Strings.UI_PROPERTY_ID;
        public string OriginalLocationTitle => Strings.UI_ORIGINAL_LOCATION;
        public string TypeTitle => Strings.UI_TYPE;
        public string PageTitle => Strings.UI_PAGES;
        public string DateDeletedTitle => Strings.UI_DATE_DELETED;
        public string CreationDateTitle => Strings.UI_CREATION_DATE;
        public string Name { get; set; }
        public string EntryId { get; set; }
        public string OriginalLocation { get; set; }
        public string Type { get; set; }
        public string Page { get; set; }
        public string DateDeleted { get; set; }
        public string CreationDate { get; set; }
        public string Title => Strings.UI_PROPERTIES;

        private RecycledItemParameter _recycledItemParameter;

        public RecycledItemPropertyViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        public void Prepare(RecycledItemParameter parameter)
        {
            this._recycledItemParameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_recycledItemParameter);
        }

        /// <summary>
        /// The parameter comes from Prepare and has to be set, because every field is read from it.
        /// </summary>
        public void OldInit(RecycledItemParameter param)
        {
            Name = param.Name;
            // Numbers use their default ToString, so a PageCount of 3 is shown as "3".
            EntryId = param.EntryId.ToString();
            Type = param.Type;
            Page = param.PageCount.ToString();
            // ToLocalTime treats Utc and Unspecified values as UTC and converts them, while Local
            // values are left unchanged. The result is formatted with the current culture.
            DateDeleted = param.DeletedTime.ToLocalTime().ToString();
            CreationDate = param.CreatedTime.ToLocalTime().ToString();
            OriginalLocation = param.OriginalLocation;

            // These properties are plain auto-properties that raise no notification of their own,
            // so these calls are what update the bindings.
            RaisePropertyChanged(() => Name);
            RaisePropertyChanged(() => EntryId);
            RaisePropertyChanged(() => OriginalLocation);
            RaisePropertyChanged(() => Type);
            RaisePropertyChanged(() => Page);
            RaisePropertyChanged(() => DateDeleted);
            RaisePropertyChanged(() => CreationDate);
        }

    }
}
