/*
 * Root of the OCR result: its lines, the whole text, and a nullable text angle.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    public interface IOcrResult
    {
        IReadOnlyList<IOcrLine> Lines { get; }
        string Text { get; }
        double? TextAngle { get; }
    }
}
