using Java.Util.Concurrent;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// Declares IOcrUtil support with no members of its own.
    /// </summary>
    public class OcrUtil : IOcrUtil
    {
        /// <summary>
        /// The Android app carries no on-device text recognizer, so there are no local OCR
        /// languages; callers then offer only the server's OCR.
        /// </summary>
        public IReadOnlyList<ILanguage> AvailableRecognizerLanguages { get; } = new List<ILanguage>();

        public uint MaxImageDimension => 0;

        public uint MinImageDimension => 0;

        public ILanguage CurrentInputMethodLanguage => null;

        public ILanguage RecognizerLanguage => null;

        public bool IsLanguageSupported(ILanguage language)
        {
            return language != null && AvailableRecognizerLanguages.Any(l => l.LanguageTag == language.LanguageTag);
        }

        /// <summary>
        /// Nothing is recognized on the device: the result is null, as for an image without text.
        /// </summary>
        public Task<IOcrResult> RecognizeAsync(byte[] bitmap, ILanguage language)
        {
            return Task.FromResult<IOcrResult>(null);
        }
    }
}
