/*
 * Handler signature for action item clicks, carrying ActionItemClickEventArgs.
 */
namespace Obnevio.Mobile.Droid.View.Popup
{
    public delegate void OnActionItemClickEventHandler(object sender, ActionItemClickEventArgs e);
}
