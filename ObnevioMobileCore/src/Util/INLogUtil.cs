/*
 * Logging contract with two overloads per level, a message alone or with an exception, each taking
 * an optional server string that defaults to empty, plus string hashing and a run-time log level
 * change.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface INLogUtil
    {
        void Info(string message, string mobileserver = "");
        void Info(Exception e, string message, string mobileserver = "");
        /// <summary>
        /// The optional string is named server in the message-only overloads except Info, and
        /// mobileserver elsewhere, so named-argument calls must use each overload's own name.
        /// </summary>
        void Error(string message, string server = "");
        void Error(Exception e, string message, string mobileserver = "");

        void Fatal(string message, string server = "");
        void Fatal(Exception e, string message, string mobileserver = "");
        void Debug(string message, string server = "");
        void Debug(Exception e, string message, string mobileserver = "");
        void Trace(string message, string server = "");
        void Trace(Exception e, string message, string mobileserver = "");
        void Warn(string message, string server = "");
        void Warn(Exception e, string message, string mobileserver = "");
        string GetHashString(string str);
        void UpdateAppLogLevel(AppLogLevel newLevel);
    }
}
