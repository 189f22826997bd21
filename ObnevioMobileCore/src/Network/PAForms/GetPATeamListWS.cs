/*
 * Fetches the current user's teams as SimpleTeamDC items, using the getteamsbycurrentuser path.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System.Collections.Generic;
    using Forms.DataContract.PAForms;
    using Rest;

    [RelativePath("api/team/getteamsbycurrentuser")]
    [IgnoreSessionTimeout]
    public class GetPATeamListWS : PABaseWebService<IList<SimpleTeamDC>>
    {
    }
}
