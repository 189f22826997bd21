using System;
using System.ComponentModel;
using MvvmCross.Base;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Base of the model objects that tell their listeners when they change: the Refreshed event
    /// for a whole-object refresh and PropertyChanged for single properties. When nobody listens
    /// to PropertyChanged, callers fall back to OnRefreshed (see PropertyChangedSubscribed).
    /// </summary>
    public class UpdatableObject : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the object (or a part of it, as told by the event args) was refreshed.
        /// </summary>
        public event EventHandler Refreshed;

        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True when at least one handler listens to PropertyChanged.
        /// </summary>
        protected bool PropertyChangedSubscribed
        {
            get { return PropertyChanged != null; }
        }

        /// <summary>
        /// Raises Refreshed with the default event args of this object.
        /// </summary>
        protected virtual void OnRefreshed()
        {
            OnRefreshed(GetEventArgs(null));
        }

        /// <summary>
        /// Raises Refreshed with the given args; nothing happens when there are no subscribers.
        /// </summary>
        protected virtual void OnRefreshed(EventArgs args)
        {
            Refreshed?.Invoke(this, args ?? EventArgs.Empty);
        }

        /// <summary>
        /// The args sent with Refreshed; subclasses return their own kind carrying the name of the
        /// property that changed (null for a whole refresh).
        /// </summary>
        protected virtual EventArgs GetEventArgs(string propertyName)
        {
            return EventArgs.Empty;
        }

        /// <summary>
        /// Raises PropertyChanged for propertyName and, when raiseRefreshed is true, Refreshed too
        /// with the args GetEventArgs gives for that property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName, bool raiseRefreshed = false)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (raiseRefreshed)
            {
                OnRefreshed(GetEventArgs(propertyName));
            }
        }
    }
}
