/*
 * Handler signature for action item dismissal, carrying plain EventArgs.
 */
using System;

namespace Obnevio.Mobile.Droid.View.Popup
{
    public delegate void OnActionItemDismissedEventHandler(object sender, EventArgs e);
}
