namespace Helium.Business.WordReplacerCapitalizer.Helpers;

public class StringHelpers
{
    /// <summary>
    /// Returns a string rather than a char, so any case mapping that changes the length is kept.
    /// </summary>
    public static string ToUpper(char input)
    {
        return Convert.ToString(input).ToUpperInvariant();
    }

    public static string ToLower(char input)
    {
        return Convert.ToString(input).ToLowerInvariant();
    }
}
