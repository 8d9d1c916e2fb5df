/*
 * Wraps StringLogicalComparer.Compare as an IComparer<string>, so it can be passed to LINQ
 * ordering calls.
 */
namespace Helium.Api.Logic.V4.Comparers
{
    public class NumericComparer : IComparer<string>
    {
        public int Compare(string? x, string? y)
        {
            return StringLogicalComparer.Compare(x, y);
        }
    }
}
