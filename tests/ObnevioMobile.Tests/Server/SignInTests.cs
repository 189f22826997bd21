using System.IO;
using System.Linq;
using Obnevio.Mobile.Core.ViewModel;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>Job 1: signing in on premises, typed on the sign-in screen, against the server stand-in.</summary>
  public class SignInTests : ServerAppTest
  {
    [Fact]
    public void SigningInOnPremisesShowsTheRootFolderWithTheContentFolderEntries()
    {
      Directory.CreateDirectory(Path.Combine(Content, "Invoices"));
      File.WriteAllText(Path.Combine(Content, "readme.txt"), "hello");

      var listing = Assert.IsType<FolderListingViewModel>(SignIn());

      WaitUntil(() => listing.Initialized && listing.TotalRows == 2);
      Assert.Equal(new[] { "Invoices", "readme" }, Enumerable.Range(0, 2).Select(i => listing[i].Entity.Name));
    }
  }
}
