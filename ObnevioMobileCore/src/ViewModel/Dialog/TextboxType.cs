
/*
 * Input kinds for a textbox, Default through Url, each carrying a ResourceName attribute that
 * names a string resource.
 */
namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public enum TextboxType
    {
        [ResourceName("Shared_String_Any")]
        Default,
        [ResourceName("Shared_String_Number")]
        Number,
        [ResourceName("Shared_String_Password")]
        Password,
        [ResourceName("Shared_String_Email")]
        Email,
        [ResourceName("Shared_String_Url")]
        Url
    }
}
