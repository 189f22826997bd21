// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Email.IMvxComposeEmailTask (namespace MvvmCross.Plugin.Email).
namespace MvvmCross.Plugin.Email
{
    /// <summary>
    /// Opens the host's mail composer; the platform provides it.
    /// </summary>
    public interface IMvxComposeEmailTask
    {
        void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null);
    }
}
