namespace Helium.App.ViewModels;

/// <summary>
/// Lists three year connection kinds, artist, genre and label; Artist is zero.
/// </summary>
public enum YearConnectionType
{
    Artist,
    Genre,
    Label
}
