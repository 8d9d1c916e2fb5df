using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Keyfinder;

namespace Helium.App.Features;

/// <summary>
/// The key-detection engine (KeyFinder, which MusicKeyHandler runs): Load creates it once to see that its library
/// can be loaded here; when it can't, the failure is logged and sent as telemetry, and IsAvailable stays false.
/// </summary>
public class MusicKeyEngine : IMusicKeyEngine
{
    private readonly IImLog _log;
    private readonly IImTelemetryClient _telemetryClient;

    public MusicKeyEngine(IImLog log, IImTelemetryClient telemetryClient)
    {
        _log = log;
        _telemetryClient = telemetryClient;
    }

    public bool IsAvailable { get; private set; }

    public void Load()
    {
        try
        {
            using (new KeyFinder())
            using (new Workspace())
            {
            }

            IsAvailable = true;
        }
        catch (Exception ex)
        {
            IsAvailable = false;
            _log.Warning("Could not load the music key engine: " + ex.Message);
            _telemetryClient.TrackEvent(TelemetryConstants.General.CouldNotLoadMusicKeyEngine,
                new Dictionary<string, string> { { "Error", ex.Message } });
        }
    }
}
