/*
 * Navigation parameter for the shared listing; adds nothing to ContentViewModelParameter.
 */
namespace Obnevio.Mobile.Core.ViewModel.Listing
{
  public class SharedListingViewModelParameter : ContentViewModelParameter
  {
    public SharedListingViewModelParameter()
    {
    }
  }
}
