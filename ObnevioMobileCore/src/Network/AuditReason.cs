/*
 * Holds one audit reason as a numeric id and its display text.
 */
namespace Obnevio.Mobile.Core.Network
{
    public class AuditReason
    {
        public int ReasonID { get; set; }

        public string ReasonText { get; set; }
    }
}
