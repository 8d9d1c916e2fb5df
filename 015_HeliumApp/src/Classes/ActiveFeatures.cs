/*
 * Keeps the process-wide feature values: the HasNothing set until Initialize swaps in the set for
 * the given version.
 */
using Helium.Core.Utils;
namespace Helium.App.Classes
{
    public static class ActiveFeatures
    {        
        public static FeatureTogglerValues FeatureTogglerValues { get; set; } = FeatureToggler.GetFeatures(FeatureTogglerVersions.HasNothing);
        public static void Initialize(FeatureTogglerVersions version) 
        {
            FeatureTogglerValues = FeatureToggler.GetFeatures(version);
        }
    }
}
