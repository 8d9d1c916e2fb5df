using System.Runtime.CompilerServices;

namespace Helium.Core.Utils;

/// <summary>
/// Toggles optionally features on and off based on plans.
/// </summary>
public static class FeatureToggler
{
    private static FeatureTogglerVersions ActiveVersion { get; set; }

    /// <summary>
    /// Meant to replace "versionMatches(17) || licensed"
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsVersion18()
    {
        // Always true, so every caller takes the edition 18 path.
        return true;
    }
        
    public static FeatureTogglerValues GetFeatures( FeatureTogglerVersions version )
    {
        // The chosen edition and its values are held in static state shared by all callers.
        ActiveVersion = version;
        _activeValues = version switch
        {
            FeatureTogglerVersions.Helium18 => Helium18_Values(),
            FeatureTogglerVersions.Helium18_Beta => Helium18_Beta_Values(),
            // Default to the lowest major version feature set, which we currently consider '17'.
            _ => Default_Values()
        };
        return _activeValues;
    }

    static FeatureTogglerValues Default_Values()
    {
        return new FeatureTogglerValues();
    }

    static FeatureTogglerValues Helium18_Beta_Values()
    {
        return new FeatureTogglerValues()
        {
            UpnpCastEnabled = true
        };
    }

    static FeatureTogglerValues Helium18_Values()
    {
        return new FeatureTogglerValues();
    }

    static FeatureTogglerValues _activeValues = Default_Values();

    /// <summary>
    /// The feature set the last GetFeatures call chose; the default set before any call.
    /// </summary>
    public static FeatureTogglerValues ActiveValues => _activeValues;
}
