// Stands in for Microsoft.AppCenter.Analytics (Visual Studio App Center SDK): the analytics service,
// named as a type when App Center starts. Plain stand-in: no events are collected.
namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}
