/*
 * Tells a collection from a volume; Collection is the zero default.
 */
namespace Helium.App.UserControls;

public enum CollectionItemType
{
    Collection,
    Volume
}
