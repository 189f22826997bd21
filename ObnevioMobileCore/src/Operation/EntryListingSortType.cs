namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// Where the repository's entry sorts begin among the listing sort types: a listing's sort
    /// type minus Folder_FileName (by name, ascending, the first repository sort) is the sort
    /// index the repository service takes as lsort.
    /// </summary>
    public enum EntryListingSortType
    {
        Folder_FileName = 22
    }
}
