// Stands in for MvvmCross 6.4: MvvmCross.Presenters.Hints.MvxPresentationHint (namespace MvvmCross.Presenters.Hints).
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Hints
{
    /// <summary>
    /// A request to the presenter to change what is shown without a navigation.
    /// </summary>
    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
            : this(new MvxBundle())
        {
        }

        protected MvxPresentationHint(IMvxBundle body)
        {
            Body = body;
        }

        protected MvxPresentationHint(IDictionary<string, string> hints)
            : this(new MvxBundle(hints))
        {
        }

        public IMvxBundle Body { get; private set; }
    }
}
