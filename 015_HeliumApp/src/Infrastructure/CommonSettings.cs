using System.IO;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Newtonsoft.Json;

namespace Helium.App.Infrastructure;

/// <summary>
/// The audio-analysis switches of Options (tempo, temperature and key while playing, analysis of the whole library),
/// kept in commonsettings.json in the application folder; the start-up hands them to HeliumGlobal, Options writes
/// them back.
/// </summary>
public class CommonSettings : ICommonSettings, IFileSettingsAware
{
    private bool _calcBpmOnPlay;
    private bool _calcTemperatureOnPlay;
    private bool _calcKeyOnPlay;
    private bool _autoAudioAnalysis;

    public static CommonSettings Load() =>
        new SettingsProvider(TalrofenHelpers.AppRootFolder).LoadSettings<CommonSettings>("commonsettings.json");

    public bool CalcBpmOnPlay { get => _calcBpmOnPlay; set { _calcBpmOnPlay = value; Save(); } }

    public bool CalcTemperatureOnPlay { get => _calcTemperatureOnPlay; set { _calcTemperatureOnPlay = value; Save(); } }

    public bool CalcKeyOnPlay { get => _calcKeyOnPlay; set { _calcKeyOnPlay = value; Save(); } }

    public bool AutoAudioAnalysis { get => _autoAudioAnalysis; set { _autoAudioAnalysis = value; Save(); } }

    [JsonIgnore]
    public string SettingsFilename { get; set; }

    private void Save()
    {
        // While the file is being read the name is not known yet, and nothing is written.
        if (!string.IsNullOrEmpty(SettingsFilename))
            File.WriteAllText(SettingsFilename, JsonConvert.SerializeObject(this, Formatting.Indented));
    }
}
