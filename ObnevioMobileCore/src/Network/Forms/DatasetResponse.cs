using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// The variables of an instance or submission: DataSet as the server sends it (a section is
    /// an object, a repeating section an array), Entries as GetDataWS flattens it.
    /// </summary>
    public class DatasetResponse
    {
        public Dictionary<string, JToken> DataSet { get; set; }

        public List<VariableEntry> Entries { get; set; }
    }
}
