// ReSharper disable once CheckNamespace
namespace Helium.Dal.Core.Helpers;

/// <summary>
///     Object used when migrating / importing data.
/// </summary>
public class DetailAlbumItemTypeHolder
{
    /// <summary>
    /// Maps an album id to its item type during migration.
    /// </summary>
    public int AlbumId { get; set; }
    public int ItemType { get; set; }
}
