// Stands in for MvvmCross 6.4: MvvmCross.IoC.MvxTypeExtensions.ServiceTypeAndImplementationTypePair (namespace MvvmCross.IoC).
using System;
using System.Collections.Generic;

namespace MvvmCross.IoC
{
    /// <summary>
    /// A concrete type and the service types (its interfaces) it is to be registered under.
    /// </summary>
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ImplementationType = implementationType;
            ServiceTypes = serviceTypes;
        }

        public List<Type> ServiceTypes { get; }

        public Type ImplementationType { get; }
    }
}
