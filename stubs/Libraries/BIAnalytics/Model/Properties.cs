// Stands in for BIAnalytics.Model.Properties (the name/value properties sent with an event or a
// screen).
using System.Collections.Generic;

namespace BIAnalytics.Model
{
    public class Properties : Dictionary<string, object>
    {
    }
}
