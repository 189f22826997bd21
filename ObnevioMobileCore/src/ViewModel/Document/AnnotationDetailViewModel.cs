using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    /// <summary>
    /// Read-only detail panel of one annotation: its kind, creator, creation and last change, and
    /// comment. The annotation is looked up, by page and id, in the document cache, so the panel
    /// stays empty when the document is not loaded; changes made to the annotation elsewhere are
    /// shown as they happen.
    /// </summary>
    public class AnnotationDetailViewModel : BaseViewModel, IMvxViewModel<AnnotationMetadataViewModel.Parameter>
    {
        private AnnotationMetadataViewModel.Parameter _parameter;
        private AnnotationInfo _annotationInfo;

        public AnnotationDetailViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
        }

        public void Prepare(AnnotationMetadataViewModel.Parameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            var documentCache = Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache;
            if (_parameter == null || !documentCache.ContainsKey(_parameter.DocumentId))
            {
                return;
            }
            _annotationInfo = documentCache[_parameter.DocumentId].Annotation.Annotations
                .FirstOrDefault(a => a.Page == _parameter.PageNum && a.ID == _parameter.AnnotationId);
            if (_annotationInfo != null)
            {
                _annotationInfo.PropertyChanged += OnAnnotationInfoPropertyChanged;
            }
            await RaiseAllPropertiesChanged();
        }

        public string Title => _annotationInfo?.TypeString;

        public string CreatorText => Strings.UI_CREATOR;
        public string Creator => _annotationInfo?.CreatorName;

        public string CreatedText => Strings.UI_CREATED;
        public string Created => _annotationInfo?.Created.ToString("g");

        public string ModifiedText => Strings.UI_MODIFIED;
        public string Modified => _annotationInfo?.LastModified;

        /// <summary>
        /// The last change is shown only when the annotation was changed after it was made.
        /// </summary>
        public bool ShowModified => _annotationInfo?.ShowModified == true;

        public string CommentText => Strings.UI_COMMENT;
        public string Comment => _annotationInfo?.Comment;

        public bool HasComment => !string.IsNullOrEmpty(Comment);

        public ICommand CloseCommand => new MvxCommand(() => OnCloseView(false, false));

        private void OnAnnotationInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_annotationInfo != null)
            {
                _annotationInfo.PropertyChanged -= OnAnnotationInfoPropertyChanged;
            }
        }
    }
}
