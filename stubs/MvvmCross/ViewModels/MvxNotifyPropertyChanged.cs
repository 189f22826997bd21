// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxNotifyPropertyChanged (namespace MvvmCross.ViewModels).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged with RaisePropertyChanged by name or by expression. Events are raised
    /// through the main-thread dispatcher, which in a headless run is the caller's thread.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        /// <summary>
        /// This stub always starts as true. MvvmCross takes the starting value from
        /// MvxSettings.AlwaysRaiseInpcOnUserInterfaceThread when the object is built.
        /// </summary>
        private bool _shouldAlwaysRaiseInpcOnUserInterfaceThread = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread()
        {
            return _shouldAlwaysRaiseInpcOnUserInterfaceThread;
        }

        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
            _shouldAlwaysRaiseInpcOnUserInterfaceThread = value;
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            return RaisePropertyChanged(GetPropertyName(property));
        }

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            return RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        public virtual Task RaiseAllPropertiesChanged()
        {
            return RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// This stub asks no INPC interceptor, so every call reaches the handlers. MvvmCross first
        /// passes the change to a registered interceptor, which may stop it.
        /// </summary>
        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            void Raise() => PropertyChanged?.Invoke(this, changedArgs);

            if (ShouldAlwaysRaiseInpcOnUserInterfaceThread())
            {
                return InvokeOnMainThreadAsync(Raise);
            }
            Raise();
            return Task.CompletedTask;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The member name of () => Property (a conversion around it is looked through).
        /// </summary>
        protected static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }
            Expression body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }
            throw new ArgumentException("The expression must name a property: () => Property", nameof(property));
        }
    }
}
