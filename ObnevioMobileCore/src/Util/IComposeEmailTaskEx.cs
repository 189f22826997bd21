/*
 * MvvmCross email composer that also reports whether HTML format can be used.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IComposeEmailTaskEx : MvvmCross.Plugin.Email.IMvxComposeEmailTaskEx, MvvmCross.Plugin.Email.IMvxComposeEmailTask
    {
        bool CanUseHtmlFormat { get; }
    }
}
