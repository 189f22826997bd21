/*
 * Placeholder payloads for a call without a body or reply, or with only a success flag.
 */
namespace Obnevio.Mobile.Core.Network
{
    public class EmptyRequest
    {
    }
    public class EmptyResponse { }
    public class SimpleSuccessResponse
    {
        public bool Success { get; set; }
    }
}
