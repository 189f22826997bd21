// Stands in for Esri.ArcGISRuntime (ArcGIS Runtime SDK for .NET): the runtime environment and its
// licence. Plain stand-in: no licence is ever activated; the runtime reports the Developer level with
// an invalid status, and SetLicense never turns a key or a licence JSON into a valid licence.
using System;

namespace Esri.ArcGISRuntime
{
    /// <summary>Licence status values.</summary>
    public enum LicenseStatus
    {
        Invalid = 0,
        Expired = 1,
        LoginRequired = 2,
        Valid = 3,
    }

    /// <summary>Licence levels.</summary>
    public enum LicenseLevel
    {
        Developer = 0,
        Lite = 1,
        Basic = 2,
        Standard = 3,
        Advanced = 4,
    }

    /// <summary>The licence the runtime runs under.</summary>
    public class License
    {
        internal License(LicenseStatus status, LicenseLevel level)
        {
            LicenseStatus = status;
            LicenseLevel = level;
        }

        public LicenseStatus LicenseStatus { get; }

        public LicenseLevel LicenseLevel { get; }
    }

    /// <summary>The result of applying a licence.</summary>
    public class LicenseResult
    {
        internal LicenseResult(LicenseStatus status)
        {
            LicenseStatus = status;
        }

        public LicenseStatus LicenseStatus { get; }
    }

    /// <summary>A licence description as a portal hands it out (JSON).</summary>
    public class LicenseInfo
    {
        private readonly string _json;

        private LicenseInfo(string json)
        {
            _json = json;
        }

        /// <summary>Keeps the JSON as given; nothing in it is read or checked here.</summary>
        public static LicenseInfo FromJson(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }
            return new LicenseInfo(json);
        }

        public string ToJson()
        {
            return _json;
        }
    }

    /// <summary>Runtime-wide settings; here only the licence.</summary>
    public static class ArcGISRuntimeEnvironment
    {
        private static readonly License s_license = new License(LicenseStatus.Invalid, LicenseLevel.Developer);

        /// <summary>The licence in force: always the unlicensed Developer level, never valid.</summary>
        public static License GetLicense()
        {
            return s_license;
        }

        /// <summary>Licence keys cannot be checked by this stand-in: the result is always Invalid and the runtime stays unlicensed.</summary>
        public static LicenseResult SetLicense(string licenseKey)
        {
            return new LicenseResult(LicenseStatus.Invalid);
        }

        /// <summary>Portal licences cannot be checked by this stand-in: the result is always Invalid and the runtime stays unlicensed.</summary>
        public static LicenseResult SetLicense(LicenseInfo licenseInfo)
        {
            return new LicenseResult(LicenseStatus.Invalid);
        }
    }
}
