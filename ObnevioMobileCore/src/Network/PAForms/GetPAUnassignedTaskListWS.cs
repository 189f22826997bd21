/*
 * Sends the same query parameters as GetPATaskListWS to the unassigned-task path.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    [IgnoreSessionTimeout]
    [RelativePath("api/task/unassigned")]
    public class GetPAUnassignedTaskListWS : GetPATaskListWS
    {
    }
}
