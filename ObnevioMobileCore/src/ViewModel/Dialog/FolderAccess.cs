namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Who may see a map folder, as its portal reports it; the values are the portal's access
    /// numbers, which map items carry as an int.
    /// </summary>
    public enum FolderAccess
    {
        Private = 1,
        Shared = 2,
        Org = 3,
        Public = 4
    }
}
