namespace Helium.App.Classes;

/// <summary>
/// A row of the genre page's list: a genre or a style, with its id in the genre or the style table.
/// </summary>
public class GenreStyleUiItem
{
    public int Id { get; init; }
    public string Name { get; init; }
    public GenreStyleItemType ItemType { get; init; }
}
