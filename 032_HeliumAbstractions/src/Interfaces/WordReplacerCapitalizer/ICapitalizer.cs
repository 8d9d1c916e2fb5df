/*
 * Applies the given capitalization type to an input string.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.WordReplacerCapitalizer
{
    public interface ICapitalizer
    {
        string Apply(string input, CapitalizationType capitalizationType);
    }
}
