/*
 * Kinds of export output, from single images, text or PDF to zipped sets and reports.
 */
namespace Obnevio.Mobile.Core.Network.Edoc
{
    public enum ExportType
    {
        BRIEFCASE,
        IMAGE,
        TEXT,
        EDOC,
        PDF,
        MSG,
        EDOC_ZIP,
        IMAGE_ZIP,
        TEXT_ZIP,
        FOLDER_CONTENTS,
        FILE_PLAN,
        VALIDATION_REPORT,
        REPORT,
    }
}
