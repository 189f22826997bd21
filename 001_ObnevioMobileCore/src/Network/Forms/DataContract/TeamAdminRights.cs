namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Bits of TeamDC.YourAdminRights: what an admin of the team may do.
    /// </summary>
    public enum TeamAdminRights
    {
        None = 0,
    }
}
