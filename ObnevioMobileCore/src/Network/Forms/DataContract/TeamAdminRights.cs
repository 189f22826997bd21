namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Bits of TeamDC.YourAdminRights: what an admin of the team may do with the team's tasks.
    /// </summary>
    public enum TeamAdminRights
    {
        ReassignTasks = 1,
        EditDueDate = 2,
        ViewTaskCount = 4,
    }
}
