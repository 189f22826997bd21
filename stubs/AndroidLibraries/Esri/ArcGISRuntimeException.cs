// Stands in for Esri.ArcGISRuntime.ArcGISRuntimeException (ArcGIS Runtime SDK for .NET): the error
// the stand-ins raise for what is not available here (sign-in, portals).
using System;

namespace Esri.ArcGISRuntime
{
    public class ArcGISRuntimeException : Exception
    {
        public ArcGISRuntimeException(string message) : base(message)
        {
        }
    }
}
