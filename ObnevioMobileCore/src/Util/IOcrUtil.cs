/*
 * Recognizer contract: callers can check language support and the image dimension bounds before
 * passing image bytes and a language to RecognizeAsync, which yields an IOcrResult of lines and
 * words.
 */
using Obnevio.Mobile.Core.Util;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    public interface IOcrUtil
    {
        IReadOnlyList<ILanguage> AvailableRecognizerLanguages { get; }
        uint MaxImageDimension { get; }
        uint MinImageDimension { get; }
        ILanguage CurrentInputMethodLanguage { get; }
        ILanguage RecognizerLanguage { get; }

        bool IsLanguageSupported(ILanguage language);

        Task<IOcrResult> RecognizeAsync(byte[] bitmap, ILanguage language);
    }
}
