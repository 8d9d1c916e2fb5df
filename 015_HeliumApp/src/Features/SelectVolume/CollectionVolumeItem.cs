using Helium.App.UserControls;

namespace Helium.App.Features.SelectVolume;

/// <summary>
/// One row of the volume picker: a collection (a cache entry whose ParentId is -1) or one of its
/// volumes. CollectionVolumeSelector picks the row template by CollectionItemType.
/// </summary>
public class CollectionVolumeItem
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Path { get; set; }
    public CollectionItemType CollectionItemType { get; set; }
}
