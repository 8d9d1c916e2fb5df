namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// The temperature scale as fixed English labels, which is what the model sees
/// regardless of the UI language.
/// </summary>
public static class AiTemperatureLabels
{
    /// <summary>
    /// Order is the scale: a label's position plus one is its level, so Ambient is 1 and Full Party
    /// is 10.
    /// </summary>
    private static readonly string[] EnglishNames =
    [
        "Ambient", "Chillout", "Downtempo", "Laid Back", "Groovy",
        "Uptempo", "Energetic", "Peak Time", "Intense", "Full Party",
    ];

    /// <summary>
    /// Kept as a constant so it can appear in attribute text; it must list the same names in the
    /// same order as the array.
    /// </summary>
    public const string EnglishNameList = "Ambient, Chillout, Downtempo, Laid Back, Groovy, " +
                                          "Uptempo, Energetic, Peak Time, Intense, Full Party";

    /// <summary>
    /// The 1-10 level for a label. Ignores case, spaces and punctuation, so
    /// "Laid Back" and "laidback" both work.
    /// </summary>
    public static int GetLevel(string label)
    {
        var wanted = Simplify(label);
        // An input with no letters or digits becomes empty, matches no label and throws.
        var index = Array.FindIndex(EnglishNames, n => Simplify(n) == wanted);
        if (index < 0)
        {
            throw new ArgumentException("temperatureLabel must be one of: " + EnglishNameList + ".");
        }

        return index + 1;
    }

    /// <summary>
    /// For example "Peak-Time " and "peak time" both become "peaktime".
    /// </summary>
    private static string Simplify(string value)
        => new string(value.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
}
