/*
 * Builds a regular expression replace pattern from an input string.
 */
namespace Helium.Abstractions.Interfaces.WordReplacerCapitalizer
{
    public interface IRegExReplacePatternBuilder
    {
        string Build(string input);
    }
}
