// Stands in for Microsoft.AppCenter.Crashes (Visual Studio App Center SDK): the crash-reporting
// service, named as a type when App Center starts. Plain stand-in: no crash reports are collected.
namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
