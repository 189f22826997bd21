/*
 * Implicit values run 0 to 8; IUserSettingsManager exposes an array of them as
 * CustomizedDocumentViewerToolbarActions.
 */
namespace Obnevio.Mobile.Core.Network
{
    using MvvmCross;

    public enum DocumentViewerToolbarAction
    {
        BusinessProcess,
        Metadata,
        Fields,
        Annotation,
        Offline,
        Stamp,
        StickyNote,
        Freehand,
        Signature
    }
}
