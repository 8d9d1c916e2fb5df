/*
 * Applies word replacements to an input string and returns the result.
 */
namespace Helium.Abstractions.Interfaces.WordReplacerCapitalizer
{
    public interface IWordReplacer
    {
        string Apply(string input);
    }
}
