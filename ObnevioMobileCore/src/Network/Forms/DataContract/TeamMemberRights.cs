namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Bits of TeamDC.YourMemberRights: what a member of the team may do with the team's tasks.
    /// </summary>
    public enum TeamMemberRights
    {
        ClaimTasks = 1,
        ReassignTasks = 2,
    }
}
