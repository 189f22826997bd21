namespace Obnevio.Mobile.Droid.View.Base
{
    /// <summary>
    /// Marks an entry activity (a link, widget, notification or cloud-drive receiver) that only
    /// hands its intent on to the app and is not one of the app's own screens: its start and stop
    /// do not move the app between foreground and background (see AndroidLifetimeMonitor).
    /// </summary>
    public interface IExemptActivity
    {
    }
}
