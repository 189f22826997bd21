namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    /// <summary>
    /// Sort indexes the repository service takes (lsort); each is the matching SortType value
    /// minus 22.
    /// </summary>
    public enum ListingSortType
    {
        SearchRelevance = 8
    }
}
