// Stands in for Esri.ArcGISRuntime.Http (ArcGIS Runtime SDK for .NET): the web-service error with
// its detail lines.
using System;
using System.Collections.Generic;

namespace Esri.ArcGISRuntime.Http
{
    public class ArcGISWebException : Exception
    {
        public ArcGISWebException(string message, IReadOnlyList<string> details = null) : base(message)
        {
            Details = details ?? Array.Empty<string>();
        }

        public IReadOnlyList<string> Details { get; }
    }
}
