/*
 * Writes Android debug log lines that mark a method's entry and exit, and is meant to be held in a
 * using block so that Dispose logs the exit. The constructor logs entry and records the UTC start
 * time, and Dispose reports the time elapsed since then. Failed and DidNothing log a reason and
 * turn off the exit line, so a scope that ends early is reported once instead of twice. Details
 * output appears only when showDetails was set at construction.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Util;

namespace LorriVia
{
// NOTE: Some parameters optionally use their Caller___ attribute to simplify the debug output.

public sealed class AutoTracer : IDisposable
{
    private string _className;
    private string _methodName;
    private bool _showTiming;
    /// <summary>
    /// Assigned only when timing is on; otherwise it keeps its default value and is never read,
    /// because Dispose checks _showTiming first.
    /// </summary>
    private DateTime _timeEntry;
    private bool _showExit;
    private bool _showDetails;

    // For AutoTrace to get function name.
    public string MethodName
    {
        get
        {
            return _methodName;
        }
    }

    /// <summary>
    /// When methodName is omitted, CallerMemberName fills it with the caller's member name.
    /// Wrappers such as GetAutoTracer pass their own caller's name through explicitly.
    /// </summary>
    public AutoTracer(
        string className = "AutoTracer",
        [CallerMemberName] string methodName = "",
        bool showTiming = true,
        bool showEntry = true,
        bool showExit = true,
        bool showDetails = false)
    {
        _className = className;
        _methodName = methodName;
        _showTiming = showTiming;
        _showExit = showExit;
        _showDetails = showDetails;

        if (_showTiming)
            _timeEntry = DateTime.UtcNow;

        if (showEntry)
            Log.Debug(_className, "(" + _methodName + ") entered.");
    }

    public void Dispose()
    {
        // To show nothing at the exit, set 'showExit' to 'false'.
        if (!_showExit)
            return;

        // The exit message, depending on the current tracing settings.
        if (_showTiming)
        {
            DateTime timeExit = DateTime.UtcNow;
            // For example, entry at 12.000 s and exit at 12.250 s gives 250, logged as "(Name)
            // finished in (250) msecs."
            double msecs = (timeExit - _timeEntry).TotalMilliseconds;

            Log.Debug(_className, "(" + _methodName + ") finished in (" + msecs.ToString() + ") msecs.");
        }
        else
        {
            Log.Debug(_className, "(" + _methodName + ") finished.");
        }
    }

    public void Failed(Exception ex)
    {
        if (ex == null)
        {
            Log.Debug(_className, "(" + _methodName + ") failed. Details not available.");
        }
        else
        {
            string exceptionName = ex.GetType().Name;

            Log.Debug(_className, "(" + _methodName + ") failed with (" + exceptionName + ").");
            Log.Debug(_className, ex.ToString());
        }

        // Clearing the flag makes a later Dispose return at once, so the failure is the last line
        // logged for this scope.
        _showExit = false;
    }

    public void Failed(string reason)
    {
        Log.Debug(_className, "(" + _methodName + ") failed: (((" + reason + ")))");
        _showExit = false;
    }

    public void DidNothing(string reason = "")
    {
        if (string.IsNullOrWhiteSpace(reason))
        {
            Log.Debug(_className, "(" + _methodName + ") has nothing to do.");
        }
        else
        {
            Log.Debug(_className, "(" + _methodName + ") has nothing to do: (((" + reason + ")))");
        }

        _showExit = false;
    }

    // Additional text if we want something interesting (such as value of a member variable).
    public void Details(string message)
    {
        if (_showDetails)
            Log.Debug(_className, "details: (((" + message + ")))");
    }

    /// <summary>
    /// The delegate runs only when details are on, so costly message text is never built otherwise.
    /// A null delegate is skipped silently.
    /// </summary>
    public void Details(Func<string> messageFunc)
    {
        if ((_showDetails) && (messageFunc != null))
            Log.Debug(_className, "details: (((" + messageFunc() + ")))");
    }
}

}
