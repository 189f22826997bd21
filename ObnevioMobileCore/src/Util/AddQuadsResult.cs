/*
 * Outcome of checking or adding a document quad, from good to unknown.
 */
namespace Obnevio.Mobile.Core.Util
{
    public enum AddQuadsResult
    {
        Good,
        TooSmall,
        BadAngle,
        InValid,
        UnKnown,
    }
}
