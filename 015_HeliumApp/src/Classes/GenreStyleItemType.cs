/*
 * Marks an item as a style (0) or a genre (1), with explicit values.
 */
namespace Helium.App.Classes;

public enum GenreStyleItemType
{
	Style = 0,

	Genre = 1
}
