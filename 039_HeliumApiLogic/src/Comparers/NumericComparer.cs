namespace Helium.Api.Logic.Comparers;

/// <summary>
/// Adapts StringLogicalComparer to IComparer&lt;string&gt; so it can be passed to OrderBy.
/// </summary>
public class NumericComparer : IComparer<string>
{
    public int Compare(string? x, string? y)
    {
        // This is just a wrapper around the StringLogicalComparer
        return StringLogicalComparer.Compare(x!, y!);
    }
}
