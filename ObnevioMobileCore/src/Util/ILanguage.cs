/*
 * A language described by display name, language tag, native name and script.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface ILanguage
    {
        string DisplayName { get; }

        string LanguageTag { get; }

        string NativeName { get; }

        string Script { get; }
    }
}
