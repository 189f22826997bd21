namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Bits of TeamDC.Settings.
    /// </summary>
    public enum TeamSetting
    {
        AutoAssign = 1,
        AllOrNothing = 2,
        HideUninvolvedTasks = 4,
    }
}
