/*
 * One OCR text line, exposing its text and read-only word list.
 */
using Obnevio.Mobile.Core.Util;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    public interface IOcrLine
    {
         string Text { get; }

         IReadOnlyList<IOcrWord> Words { get; }
    }
}
