/*
 * Sets up the splitter's translations and culture at startup. Init loads the default English file
 * and then the user's chosen file into one provider, installs it globally, and then switches the
 * thread and WPF culture to the system culture.
 */
using System.Globalization;
using System.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Translation;
using Helium.App.Models;
using System.Windows;
using System.Windows.Markup;

namespace Helium.Splitter.Bootstrapper;

public class SplitterTranslation
{
    private readonly IImLog _logger;
    
    public SplitterTranslation(IImLog logger)
    {
        _logger = logger;
    }
    
    public static string LanguageFolder => Path.Combine(AppContext.BaseDirectory, "Languages");

    public void Init()
    {
        _logger.Debug("Loading translation.");

        // The culture name is read before anything changes it; on an invariant culture it is
        // empty, which CultureInfo accepts.
        var currentLanguage = CultureInfo.CurrentCulture.Name;

        LoadLanguage();
        InitializeCultures(currentLanguage, _logger);

        _logger.Debug("Translation initiated");
    }

    private void LoadLanguage()
    {        
        var defaultFile = Path.Combine(LanguageFolder, "Translation.resx");
        // With no language chosen, file equals defaultFile, so the default file is read a second
        // time, this time with the false flag.
        var file = string.IsNullOrEmpty(HeliumGlobal.Instance.ActiveLanguageFile) ? defaultFile : Path.Combine(LanguageFolder, HeliumGlobal.Instance.ActiveLanguageFile);

        var provider = new HeliumTranslationProvider();
        
        // The default file is loaded first and the chosen file second, each with its own flag. A
        // missing file only logs a warning, and the provider is installed either way.
        if (File.Exists(defaultFile))
        {
            _logger.Info("Loading default language file: " + defaultFile);
            provider.PopulateFromFile(defaultFile, true);
        }
        else
        {
            _logger.Warning("Cannot find lang: " + defaultFile);
        }
        
        if (File.Exists(file))
        {
            _logger.Info("Loading language file: " + file);
            provider.PopulateFromFile(file, false);
        }
        else
        {
            _logger.Warning("Cannot find lang: " + file);
        }

        TranslationManager.Instance.TranslationProvider = provider;
    }
    
    private static void InitializeCultures(string culture, IImLog logger)
    {
        var ci = new CultureInfo(culture);
        // Both the formatting and the resource culture are set, and only on the calling thread.
        Thread.CurrentThread.CurrentCulture = ci;
        Thread.CurrentThread.CurrentUICulture = ci;
        
        logger.Info($"Active culture: " + ci.DisplayName);

        // CurrentCulture is read here after being set above, so WPF elements pick up the same
        // language tag. WPF accepts one metadata override per type, so calling Init a second time
        // would throw.
        FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata(
                XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
    }
}
