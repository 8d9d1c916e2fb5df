using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Helium.App.Infrastructure.Translation;

/// <summary>
/// The program's one translation source: texts come from the provider the start-up loads (Translation.Init), and
/// LanguageChanged tells bound TranslationData objects to read their text again when the provider is replaced.
/// </summary>
public class TranslationManager
{
    private static TranslationManager _instance;
    private ITranslationProvider _translationProvider;

    public static TranslationManager Instance => _instance ??= new TranslationManager();

    public event EventHandler LanguageChanged;

    public ITranslationProvider TranslationProvider
    {
        get => _translationProvider;
        set
        {
            _translationProvider = value;
            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public IEnumerable<CultureInfo> Languages => _translationProvider?.Languages ?? Enumerable.Empty<CultureInfo>();

    /// <summary>
    /// Null until a provider is loaded; TranslationHelper shows such a key as "zzz" + key.
    /// </summary>
    public string Translate(string key)
    {
        return _translationProvider?.Translate(key);
    }

    public string TranslateDefault(string key)
    {
        return _translationProvider?.TranslateDefault(key);
    }
}
