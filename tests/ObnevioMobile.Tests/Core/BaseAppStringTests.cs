using Obnevio.Mobile.Core;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  public class BaseAppStringTests
  {
    [Fact]
    public void GetStringPrefersThePlatformKeyThenTheGenericKeyThenTheDefault()
    {
      // Strings.resx has UI_OFFLINE_EMPTY_INST1 only as _ANDROID and _IOS variants, UI_OK only as
      // the generic key; every value is its key name.
      Assert.Equal(PlatformType.Android, BaseApp.Platform);
      Assert.Equal("UI_OFFLINE_EMPTY_INST1_ANDROID", BaseApp.GetString("UI_OFFLINE_EMPTY_INST1", "default"));
      Assert.Equal("UI_OK", BaseApp.GetString("UI_OK", "default"));
      Assert.Equal("UI_OK", BaseApp.GetString("UI_OK_ANDROID", "default"));
      Assert.Equal("default", BaseApp.GetString("NO_SUCH_STRING", "default"));
    }
  }
}
