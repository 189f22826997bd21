/*
 * Fetches all teams as SimpleTeamDC items; unlike GetPATeamListWS, it uses the getallteams path.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System.Collections.Generic;
    using Forms.DataContract.PAForms;
    using Rest;

    [RelativePath("api/team/getallteams")]
    [IgnoreSessionTimeout]
    public class GetAllPATeamListWS : PABaseWebService<IList<SimpleTeamDC>>
    {
    }
}
