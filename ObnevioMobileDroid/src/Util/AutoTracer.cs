/*
 * Scoped tracer that writes Android debug log lines under the given tag. The constructor logs
 * entry and records a UTC start time, and Dispose, typically reached at the end of a using block,
 * logs the exit with elapsed milliseconds. Failed and DidNothing log the outcome instead and
 * suppress that exit line; Details logs only when enabled.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Util;

namespace Obnevio.Mobile.Droid.Util
{
	public sealed class AutoTracer : IDisposable
	{
		readonly string _className;
		readonly string _methodName;
		readonly bool _showTiming;
		DateTime _timeEntry;
		/// <summary>
		/// Not readonly because Failed and DidNothing clear it to suppress the exit line in
		/// Dispose.
		/// </summary>
		bool _showExit;
		readonly bool _showDetails;


		public string MethodName => _methodName;

		/// <summary>
		/// The compiler fills methodName with the calling member's name when it is omitted.
		/// </summary>
		public AutoTracer(string className = "AutoTracer", [CallerMemberName] string methodName = "",
			bool showTiming = true, bool showEntry = true, bool showExit = true, bool showDetails = false)
		{
			_className = className;
			_methodName = methodName;
			_showTiming = showTiming;
			_showExit = showExit;
			_showDetails = showDetails;

			if (_showTiming) {
				_timeEntry = DateTime.UtcNow;
			}

			if (!showEntry) return;
			Log.Debug(_className, $"({_methodName}) entered.");
		}

		public void Dispose()
		{
			if (!_showExit) return;

			if (_showTiming) {
				// Elapsed time since construction, e.g. entry at 10:00:00.000 and dispose at
				// 10:00:00.250 gives 250 msecs.
				var diff = (DateTime.UtcNow - _timeEntry).TotalMilliseconds;
				Log.Debug(_className, $"({_methodName}) finished in ({diff}) msecs.");
			} else {
				Log.Debug(_className, $"({_methodName}) finished.");
			}
		}

		public void Failed(Exception ex)
		{
			if (ex == null) {
				Log.Debug(_className, $"({_methodName}) failed. Details not available.");
			} else {
				var exceptionName = ex.GetType().Name;
				Log.Debug(_className, $"({_methodName}) failed with ({exceptionName}).");
				Log.Debug(_className, $"{ex}");
			}

			_showExit = false;
		}

		public void Failed(string reason)
		{
			Log.Debug(_className, $"({_methodName}) failed: (((" + reason + ")))");
			_showExit = false;
		}

		public void DidNothing(string reason = "")
		{
			if (string.IsNullOrWhiteSpace(reason))
				Log.Debug(_className, $"({_methodName}) has nothing to do.");
			else
				Log.Debug(_className, $"({_methodName}) has nothing to do: (((" + reason + ")))");
			_showExit = false;
		}

		public void Details(string message)
		{
			if (!_showDetails) return;
			Android.Util.Log.Debug(_className, $"details: (((" + message + ")))");
		}

		/// <summary>
		/// The delegate is invoked only when details are enabled, so costly messages are not built
		/// otherwise.
		/// </summary>
		public void Details(Func<string> messageFunc)
		{
			if (!_showDetails || messageFunc == null) return;
			Android.Util.Log.Debug(_className, $"details: (((" + messageFunc() + ")))");
		}
	}

}
