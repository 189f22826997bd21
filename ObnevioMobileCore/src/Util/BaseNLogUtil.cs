/*
 * Abstract logger contract that subclasses implement. Each level from Trace to Fatal has a
 * message-only overload and an exception overload, and both take an optional mobileserver string
 * that defaults to empty.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Util
{
    public abstract class BaseNLogUtil : INLogUtil
    {
        public abstract void Debug(string message, string mobileserver = "");

        public abstract void Debug(Exception e, string message, string mobileserver = "");

        public abstract void Error(string message, string mobileserver = "");

        public abstract void Error(Exception e, string message, string mobileserver = "");

        public abstract void Fatal(string message, string mobileserver = "");

        public abstract void Fatal(Exception e, string message, string mobileserver = "");

        public abstract void Info(string message, string mobileserver = "");

        public abstract void Info(Exception e, string message, string mobileserver = "");

        public abstract void Trace(string message, string mobileserver = "");

        public abstract void Trace(Exception e, string message, string mobileserver = "");

        public abstract void Warn(string message, string mobileserver = "");

        public abstract void Warn(Exception e, string message, string mobileserver = "");

        /// <summary>
        /// Subclasses choose how the hash of the given string is computed and formatted.
        /// </summary>
        public abstract string GetHashString(string str);

        /// <summary>
        /// Lets callers change the app's log level while it runs; the effect depends on the
        /// subclass.
        /// </summary>
        public abstract void UpdateAppLogLevel(AppLogLevel newLevel);
    }
}
