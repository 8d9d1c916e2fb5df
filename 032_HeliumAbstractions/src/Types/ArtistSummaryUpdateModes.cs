/*
 * Selects whether artist summaries update in default or single mode.
 */
namespace Helium.Abstractions.Types
{
    public enum ArtistSummaryUpdateModes
    {
        Default,
        Single,
    }
}
