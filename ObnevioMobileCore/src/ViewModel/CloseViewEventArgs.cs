/*
 * Event data with two flags for closing a view: silent and log-out.
 */
using System;

namespace Obnevio.Mobile.Core.ViewModel
{
  public class CloseViewEventArgs : EventArgs
  {
    public bool Silent { get; set; }
    public bool IsLogOut { get; set; }
  }
}
