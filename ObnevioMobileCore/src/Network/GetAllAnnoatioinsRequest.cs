/*
 * Carries a document id and a version number as two settable integer properties.
 */
namespace Obnevio.Mobile.Core.Network
{
    public class GetAllAnnoatioinsRequest
    {
        public int documentId { get; set; }
        public int versionNum { get; set; }
    }
}
