/*
 * Routes the app's log calls through NLog with two rules set in the constructor. One sends each
 * event to NLogMethodTarget.ProcessNLog at the level from user settings; the other writes to the
 * console at Trace. Every logging method prefixes the message with a server URL and "|", using the
 * argument or else the current server context, and drops the call when neither exists. ProcessNLog
 * splits that prefix back off and, if it is an absolute URI and app logging is on, saves an AppLog
 * on a background task. UpdateAppLogLevel changes the level of every rule at runtime.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using static Obnevio.Mobile.Core.Model.BusinessLayer.Managers.UserSettingsManager;

namespace Obnevio.Mobile.Core.Util
{
	public class NLogUtil : BaseNLogUtil
    {
		/// <summary>
		/// Static and reassigned by each construction, so all instances share the logger built
		/// last.
		/// </summary>
		static NLog.Logger logger;

		/// <summary>
		/// Assigns the global LogManager.Configuration, so building another instance resets both
		/// rules and any level set by UpdateAppLogLevel.
		/// </summary>
		public NLogUtil()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            MethodCallTarget fileTarget = new MethodCallTarget("MethodTarget");
            // NLog finds the static method by type and method name and passes the three layouts
            // below, in order, as its string arguments.
            fileTarget.ClassName = typeof(NLogMethodTarget).AssemblyQualifiedName;
            fileTarget.MethodName = "ProcessNLog";

            fileTarget.Parameters.Add(new MethodCallParameter("${longdate}"));
            fileTarget.Parameters.Add(new MethodCallParameter("${level}"));
            // When an exception is logged, its text follows the message after a space, so
            // ProcessNLog receives both in one string.
            fileTarget.Parameters.Add(new MethodCallParameter("${message:exceptionSeparator= :withException=true}"));


            // Read once here; later changes come through UpdateAppLogLevel.
            LogLevel logLevel = AppLogLevelToNLogLevel(Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LogLevel);
            var logRule = new LoggingRule("*", logLevel, fileTarget);
            config.AddTarget(fileTarget);
            config.LoggingRules.Add(logRule);

            #region Console
            ConsoleTarget consoleTarget = new ConsoleTarget("ConsoleTarget");

            // The console rule starts at Trace whatever the settings say, until UpdateAppLogLevel
            // sets all rules alike.
            LoggingRule logRule2 = new LoggingRule("*", LogLevel.Trace, consoleTarget);

            // Step 5. Configure the final configurations
            config.AddTarget(consoleTarget);
            config.LoggingRules.Add(logRule2);
            #endregion

            // Step 6. Set new configurations to the LogManager
            LogManager.Configuration = config;

            logger = LogManager.GetCurrentClassLogger();
        }

		

		/// <summary>
		/// Each logging method resolves the server the same way: an explicit server wins, else the
		/// context's ServerUrl, else nothing is logged. Server "S" and message "m" give "S|m".
		/// </summary>
		public override void Debug(string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }

            // A server text holding "|" would make ProcessNLog cut the prefix there, and a prefix
            // that is not an absolute URI still reaches the console but is not saved.
            logger.Debug(server + "|" + message);
        }

        /// <summary>
        /// Same server resolution, passing the exception so the layout appends its text.
        /// </summary>
        public override void Debug(Exception e, string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }
            logger.Debug(e, server + "|" + message);
        }

		/// <summary>
		/// Same resolution and "server|message" form at Error level; the other levels below repeat
		/// it.
		/// </summary>
		public override void Error(string message, string server = "")
		{
			if (string.IsNullOrEmpty(server))
			{
				if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
				{
					return;
				}
				else
				{
					server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
				}
			}
			logger.Error(server + "|" + message);
		}

		public override void Error(Exception e, string message, string server = "")
		{
			if (string.IsNullOrEmpty(server))
			{
				if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
				{
					return;
				}
				else
				{
					server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
				}
			}
			logger.Error(e, server + "|" + message);
		}

		public override void Fatal(string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }
            logger.Fatal(server + "|" + message);
        }

        public override void Fatal(Exception e, string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
				}
            }
            logger.Fatal(e, server + "|" + message);
        }

        public override void Info(string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }
            logger.Info(server + "|" + message);
        }

        public override void Info(Exception e, string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }
            logger.Info(e, server + "|" + message);
        }

        public override void Trace(string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }
            logger.Trace(server + "|" + message);
        }

        public override void Trace(Exception e, string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
				}
            }
            logger.Trace(e, server + "|" + message);
        }

        public override void Warn(string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }
            logger.Warn(server + "|" + message);
        }

        public override void Warn(Exception e, string message, string server = "")
        {
            if (string.IsNullOrEmpty(server))
            {
                if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl))
                {
                    return;
                }
                else
				{
                    server = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl;
                }
            }
            logger.Warn(e, server + "|" + message);
        }

        /// <summary>
        /// Uppercase hex, two characters per byte, so the MD5 digest always gives 32 characters.
        /// </summary>
        public override string GetHashString(string str)
        {
            var sb = new StringBuilder();
            foreach (var b in GetHash(str))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }

		private byte[] GetHash(string inputString)
		{
			var md5 = MD5.Create();
			// Hashes the UTF-8 bytes, so the same text always gives the same digest.
			return md5.ComputeHash(Encoding.UTF8.GetBytes(inputString));
		}


		/// <summary>
		/// Off disables LogManager; any other level enables it and rewrites every rule, the console
		/// rule included.
		/// </summary>
		public override void UpdateAppLogLevel(AppLogLevel newLevel)
		{
            var newNLogLevel = AppLogLevelToNLogLevel(newLevel);
            if (newNLogLevel == LogLevel.Off)
			{
				// NLog counts disable and enable calls, so these checks keep one call per change
				// and let a single enable undo a disable.
				if (LogManager.IsLoggingEnabled())
				{
					LogManager.DisableLogging();
				}
			}
			else 
			{
				if (!LogManager.IsLoggingEnabled())
				{
					LogManager.EnableLogging();
				}

				foreach (var rule in LogManager.Configuration.LoggingRules)
				{
                    // The disabled range includes newNLogLevel itself, so the enable must come
                    // after. For Info: Trace, Debug and Info are disabled, then Info through Fatal
                    // are enabled, leaving Info and above.
                    rule.DisableLoggingForLevels(LogLevel.Trace, newNLogLevel);
                    rule.EnableLoggingForLevels(newNLogLevel, LogLevel.Fatal);
				}

				// Applies the changed rules to loggers already created, including the static one.
				LogManager.ReconfigExistingLoggers();
			}
		}

        private LogLevel AppLogLevelToNLogLevel(AppLogLevel appLogLevel)
		{
			// Any value not listed below maps to Warn.
			var newNLogLevel = LogLevel.Warn;
            switch (appLogLevel)
            {
                case AppLogLevel.Off:
                    newNLogLevel = LogLevel.Off;
                    break;
                case AppLogLevel.Trace:
                    newNLogLevel = LogLevel.Trace;
                    break;
                case AppLogLevel.Debug:
                    newNLogLevel = LogLevel.Debug;
                    break;
                case AppLogLevel.Info:
                    newNLogLevel = LogLevel.Info;
                    break;
                case AppLogLevel.Warn:
                    newNLogLevel = LogLevel.Warn;
                    break;
                case AppLogLevel.Error:
                    newNLogLevel = LogLevel.Error;
                    break;
                case AppLogLevel.Fatal:
                    newNLogLevel = LogLevel.Fatal;
                    break;
            }

			return newNLogLevel;
		}
    }

    public class NLogMethodTarget
    {
        public static void ProcessNLog(string datetime, string level, string message)
        {
            // Checked on the logging thread before the task starts, so a disabled setting costs no
            // background work.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AppLoggingEnabled)
            {
                return;
            }

            // The task is not awaited, so the log call returns at once and any failure inside it
            // is not seen by the logger.
            _ = Task.Run(() =>
            {
                string[] split = message.Split('|');
                // "S|text" needs at least one "|" and a well-formed absolute URI before it;
                // messages without that prefix are dropped.
                if (split.Count() >= 2 && Uri.IsWellFormedUriString(split[0], UriKind.Absolute))
                {
                    // Only the first "|" is removed, so any later "|" stays in the saved text,
                    // which starts with the date and level.
                    string str = datetime + " " + level + " " + message.Substring(split[0].Length + 1);
                    // LogDateTime is parsed back from the longdate text in the current culture; Id
                    // is the hash code of a new Guid.
                    var newLog = new AppLog() { Id = Guid.NewGuid().GetHashCode(), MobileServer = split[0], DeviceId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().UniqueID, LogContent = str, LogDateTime = Convert.ToDateTime(datetime) };
                    Mvx.IoCProvider.Resolve<ILogManager>().SaveLog(newLog);
                }
            });
        }
    }
}
