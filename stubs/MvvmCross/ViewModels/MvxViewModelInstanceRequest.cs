// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxViewModelInstanceRequest (namespace MvvmCross.ViewModels).
using System;
using Newtonsoft.Json;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// A request that carries the view model the navigation already built and prepared.
    /// </summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType)
            : base(viewModelType)
        {
        }

        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        [JsonIgnore]
        public IMvxViewModel ViewModelInstance { get; set; }
    }
}
