/*
 * Loads the UI translation at start-up and applies the culture. Init merges the default and the
 * active language file into one translation provider. Any load failure becomes a StartupException
 * with reason LoadLanguageFailed. Init then copies a set of translated fixed strings into the
 * HeliumGlobal singleton and finally sets the thread cultures and the default WPF language.
 * HeliumGlobal.Instance.ActiveLanguageFile must be set before Init, because LoadLanguage reads it.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Exceptions;
using Helium.App.Infrastructure.Translation;
using Helium.App.Models;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.SharedResources;

namespace Helium.App.Infrastructure.Startup;

public class Translation : ITranslation
{
    private readonly IImLog _logger;

    public Translation(IImLog logger)
    {
        _logger = logger;
    }

    public void Init()
    {
        _logger.Debug("Loading translation.");

        // This is CultureInfo.CurrentCulture's own name, so the thread's existing culture is what
        // gets reapplied below.
        string culture = GetUiCulture();

        try
        {
            LoadLanguage();
        }
        catch (Exception ex)
        {
            _logger.Warning("LoadLanguageError:" + ex.Message);
            // The original exception text is only logged. The StartupException carries just the
            // reason, which Telemetry records as the shutdown reason when it goes unhandled.
            throw new StartupException(StartupExceptionReason.LoadLanguageFailed);
        }

        string.Intern(TranslationHelper.GetString("VariousArtists"));

        // These fields hold the translated text as it is at this moment. A later change of
        // provider does not update them.
        HeliumGlobal.Instance.VariousArtists = TranslationHelper.GetString("VariousArtists");
        HeliumGlobal.Instance.RT_Undefined = TranslationHelper.GetString("RT_Undefined");
        HeliumGlobal.Instance.RT_Maxi = TranslationHelper.GetString("RT_Maxi");
        HeliumGlobal.Instance.RT_Album = TranslationHelper.GetString("RT_Album");
        HeliumGlobal.Instance.RT_Anthology = TranslationHelper.GetString("RT_Anthology");
        HeliumGlobal.Instance.RT_Bootleg = TranslationHelper.GetString("RT_Bootleg");
        HeliumGlobal.Instance.RT_Sampler = TranslationHelper.GetString("RT_Sampler");
        HeliumGlobal.Instance.RT_Soundtrack = TranslationHelper.GetString("RT_Soundtrack");
        HeliumGlobal.Instance.RT_LivePerformance = TranslationHelper.GetString("RT_LivePerformance");
        HeliumGlobal.Instance.RT_Compilation = TranslationHelper.GetString("RT_Compilation");
        HeliumGlobal.Instance.RT_AudioBook = TranslationHelper.GetString("RT_AudioBook");
        HeliumGlobal.Instance.RT_SoundEffects = TranslationHelper.GetString("RT_SoundEffects");
        HeliumGlobal.Instance.RT_Video = TranslationHelper.GetString("RT_Video");
        HeliumGlobal.Instance.RT_DVD = TranslationHelper.GetString("RT_DVD");
        HeliumGlobal.Instance.RT_Digital = TranslationHelper.GetString("RT_Digital");
        HeliumGlobal.Instance.RT_EP = TranslationHelper.GetString("RT_EP");

        HeliumGlobal.Instance.UntitledAlbum = TranslationHelper.GetString("UntitledAlbum");
        HeliumGlobal.Instance.UntitledArtist = TranslationHelper.GetString("UntitledArtist");

        InitializeCultures(culture, _logger);

        _logger.Debug("Translation initiated");
    }

    private void LoadLanguage()
    {
        string languagesFolder = Path.Combine(CommonFolderHelpers.GetCommonAppDataFolder(), "languages\\");

        // Loading default language first, then active language
        string activeLanguageFile;

        string defaultLanguageFile = Path.Combine(languagesFolder, "Translation.resx");

        // With no active file set, the default file, if it exists, is populated twice: first with
        // true, then again as the active file with false.
        if (string.IsNullOrEmpty(HeliumGlobal.Instance.ActiveLanguageFile))
        {
            activeLanguageFile = defaultLanguageFile;
        }
        else
        {
            activeLanguageFile = Path.Combine(languagesFolder, HeliumGlobal.Instance.ActiveLanguageFile);
        }

        HeliumTranslationProvider translationProvider = new HeliumTranslationProvider();

        if (File.Exists(defaultLanguageFile))
        {
            _logger.Info("Loading default language file: " + defaultLanguageFile);
            // The default file is populated first with true and the active file second with false,
            // and both feed the same provider.
            translationProvider.PopulateFromFile(defaultLanguageFile, true);
        }
        else
        {
            _logger.Warning("Cannot find lang: " + defaultLanguageFile);
        }

        if (File.Exists(activeLanguageFile))
        {
            _logger.Info("Loading language file: " + activeLanguageFile);
            translationProvider.PopulateFromFile(activeLanguageFile, false);
        }
        else
        {
            _logger.Warning("Cannot find lang: " + activeLanguageFile);
        }

        // The provider is installed even when neither file exists, because a missing file only
        // logs a warning.
        TranslationManager.Instance.TranslationProvider = translationProvider;
    }

    private static void InitializeCultures(string culture, IImLog logger)
    {
        // An unknown culture name makes this constructor throw, and nothing in this method catches
        // it.
        CultureInfo cultureInfos = new CultureInfo(culture);

        Thread.CurrentThread.CurrentCulture = cultureInfos;
        Thread.CurrentThread.CurrentUICulture = cultureInfos;

        logger.Info("Active culture: " + cultureInfos.DisplayName);

        // Sets the default Language of every FrameworkElement from the culture's IETF tag. WPF
        // allows this metadata override only once per type, so Init can run only once per process.
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
    }

    private string GetUiCulture()
    {
        return CultureInfo.CurrentCulture.Name;
    }
}
