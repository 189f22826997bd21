namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    /// <summary>
    /// Privileges of the user as a bit set; the server sends the set as a number.
    /// </summary>
    [System.Flags]
    public enum Privileges
    {
        None = 0,
        EntryAccess = 1,
        EntryLink = 2,
        SetEntryComment = 4,
        DeleteVersion = 8
    }
}
