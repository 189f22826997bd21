// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.IMvxUpdateableBinding (namespace MvvmCross.Binding.Bindings).
using System;

namespace MvvmCross.Binding.Bindings
{
    /// <summary>
    /// A binding that follows its context's data context.
    /// </summary>
    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { get; set; }
    }
}
