/*
 * Applies custom capitalization to an input string and returns the result.
 */
namespace Helium.Abstractions.Interfaces.WordReplacerCapitalizer
{
    public interface ICustomCapitalization
    {
        string Apply(string input);
    }
}
