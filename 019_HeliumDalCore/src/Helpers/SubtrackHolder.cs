// ReSharper disable once CheckNamespace
namespace Helium.Dal.Core.Helpers;

/// <summary>
///     Object used when migrating / importing data.
/// </summary>
public class SubtrackHolder
{
    /// <summary>
    /// Gathers a detail's subtrack text with the album, album artist and filename it belongs to.
    /// </summary>
    public int DetailId { get; set; }
    public string Subtracks { get; set; }
    public string Album { get; set; }
    public string AlbumArtist { get; set; }
    public string Filename { get; set; }
}
