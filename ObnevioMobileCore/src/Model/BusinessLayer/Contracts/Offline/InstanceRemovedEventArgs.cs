/*
 * Event data that carries the form instance entity that was removed.
 */
using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline
{
    public class InstanceRemovedEventArgs : EventArgs
    {
        public FormInstanceEntity RemovedInstance { get; set; }
    }
}
