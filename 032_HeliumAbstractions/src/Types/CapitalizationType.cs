/*
 * Capitalization styles: none, sentence, word, upper, lower, or user-defined.
 */
namespace Helium.Abstractions.Types
{
    public enum CapitalizationType
    {
        None,
        Sentence,
        Word,
        Uppercase,
        Lowercase,
        UserDefined
    }
}
