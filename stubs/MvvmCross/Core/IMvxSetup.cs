// Stands in for MvvmCross 6.4: MvvmCross.Core.IMvxSetup (namespace MvvmCross.Core).
namespace MvvmCross.Core
{
    public interface IMvxSetup
    {
        void InitializePrimary();

        void InitializeSecondary();
    }
}
