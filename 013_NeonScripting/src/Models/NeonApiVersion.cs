/*
 * Enumerates host API versions; the only member maps to 1.
 */
namespace NeonScripting.Models
{
    public enum NeonApiVersion
    {
        Version1_0 = 1
    }
}
