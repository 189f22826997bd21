/*
 * Carries navigation and display state between screens as plain settable properties, with no
 * validation or behavior of its own.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    public class Context
    {
        public bool IsFirst { get; set; }
        public bool ShowDocument { get; set; }
        public bool ShowFolder { get; set; }
        public bool IsFromLibrary { get; set; }
        public bool IsFromSearchResult { get; set; }
        public int ScrollPosition { get; set; }

        public string RepositoryId { get; set; }
        public string SearchId { get; set; }
        public string MobileSearchCacheId { get; set; }
        public int InitPageNum { get; set; }
        public bool InitModeEdoc { get; set; }
        public int InitAnnotationId { get; set; }
        public int HighlightGroupId { get; set; }
        public int HighlightChildId { get; set; }

        /// <summary>
        /// Builds a new instance on every access, so callers can change it without affecting later
        /// defaults; properties not set here keep type defaults, such as RepositoryId null,
        /// IsFromSearchResult false and InitPageNum 0.
        /// </summary>
        public static Context DefaultContext
        {
            get
            {
                return new Context
                {
                    IsFirst = false,
                    ShowDocument = true,
                    ShowFolder = true,
                    IsFromLibrary = false,
                    ScrollPosition = 0
                };
            }
        }
    }
}
