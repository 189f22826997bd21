using System.Linq;
using System.Xml.Linq;
using Obnevio.Mobile.Droid;
using Xunit;

namespace ObnevioMobile.Tests.Droid
{
  public class LayoutTests
  {
    private static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

    /// <summary>
    /// Every id a layout of 002 declares (android:id="@+id/…") is a Resource.Id constant, as aapt
    /// makes one for each: the code and the start command find a layout's view by that constant.
    /// </summary>
    [Fact]
    public void EveryIdALayoutDeclaresIsAResourceIdConstant()
    {
      var assembly = typeof(Resource).Assembly;
      var ids = typeof(Resource.Id).GetFields().Select(f => f.Name).ToHashSet();
      var missing = assembly.GetManifestResourceNames().Where(n => n.StartsWith("Resources/layout/")).SelectMany(n =>
      {
        using (var stream = assembly.GetManifestResourceStream(n))
          return XDocument.Load(stream).Descendants().Select(e => (string)e.Attribute(Android + "id"))
            .Where(id => id != null && id.StartsWith("@+id/") && !ids.Contains(id.Substring(5))).Select(id => n + " " + id).ToList();
      }).ToList();
      Assert.Empty(missing);
    }
  }
}
