/*
 * Request body carrying the ids of the templates to look up.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System.Collections.Generic;

    public class GetTemplateDefinitionsRequest
    {
        public List<int> templateIDs { get; set; }
    }
}
