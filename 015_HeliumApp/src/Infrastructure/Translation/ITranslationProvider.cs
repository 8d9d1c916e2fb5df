/*
 * Lists the available cultures and translates keys, with TranslateDefault as a second lookup for a
 * key.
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
