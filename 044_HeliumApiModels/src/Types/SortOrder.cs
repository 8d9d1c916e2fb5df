/*
 * Lists sort directions: Ascending is 0, Descending 1.
 */
namespace Helium.Api.Models.Types;

public enum SortOrder
{
    Ascending = 0,
    Descending = 1
}
