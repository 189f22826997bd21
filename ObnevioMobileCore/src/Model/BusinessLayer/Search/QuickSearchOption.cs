namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    /// <summary>
    /// What a quick search looks at, as a bit set; QuickSearch tests each flag with a bitwise and. CurrentFolder
    /// and SearchCurrentFolder both limit the search to the current folder; AllOptions looks at
    /// everything in the whole repository.
    /// </summary>
    [System.Flags]
    public enum QuickSearchOption
    {
        None = 0,
        Name = 1,
        Text = 2,
        Field = 4,
        Annotation = 8,
        CurrentFolder = 16,
        SearchCurrentFolder = CurrentFolder,
        AllOptions = Name | Text | Field | Annotation
    }
}
