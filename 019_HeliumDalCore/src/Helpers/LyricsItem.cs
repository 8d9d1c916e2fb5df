// ReSharper disable once CheckNamespace
namespace Helium.Dal.Core.Helpers;

/// <summary>
///     Object used when migrating / importing data.
/// </summary>
public class LyricsItem
{
    /// <summary>
    /// Lyrics text keyed by both a parent id and a detail id.
    /// </summary>
    public int ParentId { get; set; }

    public int DetailId { get; set; }

    public string Lyrics { get; set; }
}
