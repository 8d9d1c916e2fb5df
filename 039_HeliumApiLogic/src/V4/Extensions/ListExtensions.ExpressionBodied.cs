/*
 * Produces a new list holding each element's own Clone result, cast back to T.
 */
namespace Helium.Api.Logic.V4.Extensions;

public static class ListExtensions
{
    public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable =>
        listToClone.Select(item => (T)item.Clone()).ToList();
}
