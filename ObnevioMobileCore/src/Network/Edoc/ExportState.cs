/*
 * Stages of an export, including waits for an audit reason or watermark choice.
 */
namespace Obnevio.Mobile.Core.Network.Edoc
{
    public enum ExportState
    {
        NOT_STARTED,
        EXPORTING,
        EXPORTED,
        DOWNLOADING,
        FINISHED,
        FAILED,
        WAITING_FOR_AUDIT_REASON,
        WAITING_FOR_WATERMARK_SELECTION,
    }
}
