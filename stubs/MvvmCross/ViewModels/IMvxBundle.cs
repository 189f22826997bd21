// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.IMvxBundle (namespace MvvmCross.ViewModels).
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }
}
