/*
 * Release kinds with implicit values from Unknown = 0, so inserting a member renumbers later ones,
 * e.g. EP = 14.
 */
namespace BrateRix.Abstractions.Entities.Enums
{
    public enum PluginReleaseTypes
    {
        Unknown,
        SingleMaxi,
        Album,
        Anthology,
        Bootleg,
        Sampler,
        Soundtrack,
        LivePerformance,
        Compilation,
        AudioBook,
        SoundEffects,
        Video,
        DVD,
        Digital,
        EP,
        /// <summary>
        /// Custom1 to Custom5 take values 15 to 19.
        /// </summary>
        Custom1,
        Custom2,
        Custom3,
        Custom4,
        Custom5
    }
}
