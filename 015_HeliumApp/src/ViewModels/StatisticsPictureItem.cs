namespace Helium.App.ViewModels;

/// <summary>
/// A picture of the top-statistics page's thumbnail row: the artist of a top-artists row and its picture.
/// </summary>
public class StatisticsPictureItem
{
    public int Id { get; init; }
    public string Name { get; init; }
    public string PicturePath { get; init; }
}
