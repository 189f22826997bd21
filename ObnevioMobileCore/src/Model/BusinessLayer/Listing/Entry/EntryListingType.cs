namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    /// <summary>
    /// Kind of an entry listing.
    /// </summary>
    public enum EntryListingType
    {
        Folder,
        Search,
        Recent,
        Starred,
        Offline,
        Upload,
        RecycleBin,
        Library,
        LocalFile,
        Map
    }
}
