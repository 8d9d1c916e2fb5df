/*
 * Four read-write flags for BPM, temperature, key and automatic audio analysis.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface ICommonSettings
{
    bool CalcBpmOnPlay { get; set; }
    bool CalcTemperatureOnPlay { get; set; }
    bool CalcKeyOnPlay { get; set; }
    bool AutoAudioAnalysis { get; set; }
}
