namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Bits of TeamDC.YourMemberRights: what a member of the team may do.
    /// </summary>
    public enum TeamMemberRights
    {
        None = 0,
    }
}
