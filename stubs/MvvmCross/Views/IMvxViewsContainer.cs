// Stands in for MvvmCross 6.4: MvvmCross.Views.IMvxViewsContainer (namespace MvvmCross.Views).
using System;
using System.Collections.Generic;

namespace MvvmCross.Views
{
    /// <summary>
    /// Maps view-model types to the view types that show them.
    /// </summary>
    public interface IMvxViewsContainer
    {
        void Add(Type viewModelType, Type viewType);

        void AddAll(IDictionary<Type, Type> viewModelViewLookup);

        Type GetViewType(Type viewModelType);
    }
}
