// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Email.IMvxComposeEmailTaskEx (namespace MvvmCross.Plugin.Email).
namespace MvvmCross.Plugin.Email
{
    /// <summary>
    /// The mail composer that can also say whether the host can send mail at all.
    /// </summary>
    public interface IMvxComposeEmailTaskEx : IMvxComposeEmailTask
    {
        bool CanSendEmail { get; }
    }
}
