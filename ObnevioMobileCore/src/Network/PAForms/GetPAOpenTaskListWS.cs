/*
 * Sends the same query parameters as GetPATaskListWS to the open-task path.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using Rest;

    [IgnoreSessionTimeout]
    [RelativePath("api/task/open")]
    public class GetPAOpenTaskListWS : GetPATaskListWS
    {
    }
}
