/*
 * Data shapes for a view centred on one year: connection items grouped by connection type, and a
 * graph holder that stores the centre year with its groups.
 */
using System.Collections.Generic;

namespace Helium.App.ViewModels;

public class YearConnectionItem
{
    public YearConnectionType ConnectionType { get; init; }
    public int ArtistId { get; init; }
    public string? ArtistPicturePath { get; init; }
    public int GenreId { get; init; }
    public int LabelId { get; init; }
    public string? LabelPicturePath { get; init; }
    public string? DisplayName { get; init; }
    public int TrackCount { get; init; }
}

public class YearConnectionGroup
{
    public YearConnectionType ConnectionType { get; init; }
    public string? Title { get; init; }
    public List<YearConnectionItem>? Items { get; init; }
    /// <summary>
    /// Count reflects the loaded Items (0 when null), while TotalCount is set separately and can
    /// differ from it.
    /// </summary>
    public int Count => Items?.Count ?? 0;
    public int TotalCount { get; init; }
}

public sealed class YearConnectionsGraph
{
    private int _year;
    private List<YearConnectionGroup> _groups = new();

    public int CenterYear => _year;
    public IReadOnlyList<YearConnectionGroup> Groups => _groups;

    public void SetData(int year, List<YearConnectionGroup>? groups)
    {
        _year = year;
        // A null list becomes an empty one, so Groups never returns null.
        _groups = groups ?? new List<YearConnectionGroup>();
    }

    public void Clear()
    {
        // Clearing resets the year to 0 and drops all groups.
        _year = 0;
        _groups = new List<YearConnectionGroup>();
    }
}
