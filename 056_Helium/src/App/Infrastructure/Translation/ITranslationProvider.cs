/*
 * Contract for translating keys, with a default fallback, and listing the available cultures.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Helium.App.Infrastructure.Translation;

public interface ITranslationProvider
{
    IEnumerable<CultureInfo> Languages { get; }
    string Translate(string key);
    string TranslateDefault(string key);
}
