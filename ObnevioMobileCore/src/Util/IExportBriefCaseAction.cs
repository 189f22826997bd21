/*
 * Supplies an export delegate taking strings, a byte array and two callbacks.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IExportBriefCaseAction
    {
        Action<string, string, byte[], string, Action, Action, string> GetExportAction();
    }
}
