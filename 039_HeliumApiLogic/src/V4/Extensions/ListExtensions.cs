/*
 * Builds a new list from each item's Clone() result cast back to T, keeping the original order.
 */
namespace Helium.Api.Logic.V4.Extensions
{
    public static class ListExtensions
    {
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
