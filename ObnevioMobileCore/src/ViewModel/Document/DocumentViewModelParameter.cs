/*
 * Holds the options for opening a document view: a navigation parameter extending
 * EntryViewModelParameter, with linked-document, search, page, version, annotation and mode
 * settings as plain properties.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public class DocumentViewModelParameter : EntryViewModelParameter
    {
        public DocumentViewModelParameter() 
        {
            // Starts at -1 rather than the int default of 0, so 0 remains a value a caller can set
            // on purpose.
            InitialPageNum = -1;
        }

        public int FromLinkedDocId
        {
            get;
            set;
        }

        public string SearchId
        {
            get;
            set;
        }


        public string MobileSearchId
        {
            get;
            set;
        }

        public int InitialPageNum
        {
            get;
            set;
        }

        public bool InitModeEdoc
        {
            get;
            set;
        }

        public int InitialAnnotationId
        {
            get;
            set;
        }

        public bool OfflineMode
        {
            get;
            set;
        }

        public int IntialVersion
        {
            get;
            set;
        }

        public bool IsFromSearchResult
        {
            get;
            set;
        }

        public bool IsFromWidget
        {
            get;
            set;
        }
    }
}
