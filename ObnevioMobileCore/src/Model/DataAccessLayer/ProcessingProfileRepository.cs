/*
 * Persists ProcessingProfile rows using only inherited EntityRepository operations, adding
 * nothing.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.DataAccessLayer
{
    public class ProcessingProfileRepository : EntityRepository<ProcessingProfile>
    {
    }
}
