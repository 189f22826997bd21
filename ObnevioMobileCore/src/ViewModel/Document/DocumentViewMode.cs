/*
 * Document display modes: Image, Text or Edoc.
 */
namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public enum DocumentViewMode
    {
        Image,
        Text,
        Edoc
    }
}
