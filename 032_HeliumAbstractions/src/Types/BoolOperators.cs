/*
 * Two boolean operator choices: True or False.
 */
namespace Helium.Abstractions.Types
{
    public enum BoolOperators
    {
        True,
        False,
    }
}
