namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// Reply of PingUploadedFiles; the call is made for its effect and the reply is not read.
    /// </summary>
    public class CloudTargetResponse
    {
    }
}
