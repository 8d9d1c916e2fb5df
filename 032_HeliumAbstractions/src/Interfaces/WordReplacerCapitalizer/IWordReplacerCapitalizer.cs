/*
 * Runs word replacement and capitalization of the given type on an input string.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.WordReplacerCapitalizer
{
    public interface IWordReplacerCapitalizer
    {
        string Process(string input, CapitalizationType capitalizationType);
    }
}
