namespace Helium.Core.Utils;

/// <summary>
/// Editions (plans) that FeatureToggler.GetFeatures chooses a feature set for. HasNothing is the
/// set in force before the edition is known.
/// </summary>
public enum FeatureTogglerVersions
{
    HasNothing,
    Helium18,
    Helium18_Beta,
}
