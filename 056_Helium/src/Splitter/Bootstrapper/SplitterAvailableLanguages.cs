/*
 * Finds which of a fixed set of translation files are actually present in the language folder. A
 * caller runs Populate, after which Languages holds the display name and file name of each
 * language whose .resx file exists; until then the list is empty.
 */
namespace Helium.Splitter.Bootstrapper;

public class SplitterAvailableLanguages
{
    /// <summary>
    /// Being expression-bodied, this builds a fresh list on every access, so the static entries
    /// can't be changed by a caller.
    /// </summary>
    private static List<SplitterLanguage> AllKnownLanguages =>
    [
        new SplitterLanguage { DisplayName = "English", Filename = "Translation.resx" },
        new SplitterLanguage { DisplayName = "Chinese", Filename = "Translation.ch.resx" },
        new SplitterLanguage { DisplayName = "Czech", Filename = "Translation.cs.resx" },
        new SplitterLanguage { DisplayName = "Deutsch", Filename = "Translation.de.resx" },
        new SplitterLanguage { DisplayName = "Espanol", Filename = "Translation.es-es.resx" },
        new SplitterLanguage { DisplayName = "Finnish", Filename = "Translation.fi.resx" },
        new SplitterLanguage { DisplayName = "Français", Filename = "Translation.fr-fr.resx" },
        new SplitterLanguage { DisplayName = "Hungarian", Filename = "Translation.hu.resx" },
        new SplitterLanguage { DisplayName = "Italian", Filename = "Translation.it.resx" },
        new SplitterLanguage { DisplayName = "Netherlands - Belgium", Filename = "Translation.nl-be.resx" },
        new SplitterLanguage { DisplayName = "Netherlands - Netherlands", Filename = "Translation.nl-nl.resx" },
        new SplitterLanguage { DisplayName = "Polish", Filename = "Translation.pl.resx" },
        new SplitterLanguage { DisplayName = "Portuguese", Filename = "Translation.pt.resx" },
        new SplitterLanguage { DisplayName = "Russian", Filename = "Translation.ru.resx" },
        new SplitterLanguage { DisplayName = "Slovak", Filename = "Translation.sk.resx" },
        new SplitterLanguage { DisplayName = "Swedish", Filename = "Translation.sv.resx" },
    ];

    /// <summary>
    /// Starts empty and is replaced, never appended to, by Populate.
    /// </summary>
    public List<SplitterLanguage> Languages { get; private set; } = [];
    
    public void Populate()
    {
        // Keeps the catalogue order and drops entries whose file is missing; if the folder itself
        // is absent, every check fails and the list ends up empty.
        Languages = AllKnownLanguages
            .Where(x => File.Exists(Path.Combine(SplitterTranslation.LanguageFolder, x.Filename)))
            .ToList();
    }
}
