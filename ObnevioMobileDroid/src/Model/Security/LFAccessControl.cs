namespace Obnevio.Mobile.Droid.Model.Security
{
    /// <summary>
    /// The access a user has to a listed item, as the number the item carries (a map picker
    /// item's Access), from none to full control. The picker rows show a closed lock, a half lock,
    /// an open lock and the shared icon for them.
    /// </summary>
    public static class LFAccessControl
    {
        public const int NoAccess = 0;

        public const int ReadOnly = 1;

        public const int ReadWrite = 2;

        public const int FullControl = 3;
    }
}
