namespace Keyfinder;

/// <summary>
/// Methods to convert from KeyChord to CamelotWheel notation and back.
///
/// Based on https://en.wikipedia.org/wiki/Camelot_wheel
/// </summary>
public static class CamelotWheel
{
    /// <summary>
    /// Converts a KeyChord (normal music notation) to a CamelotWheel or returns "" if unable to convert
    /// </summary>
    /// <param name="chord">The chord to get the CamelotWheel equivalent for</param>
    /// <returns>The CamelotWheel equivalent if it exists otherwise empty string</returns>
    public static string KeyChordToCamelotWheel(KeyChord chord) => chord switch
    {
        KeyChord.A => "11B",
        KeyChord.Ab => "4B",
        KeyChord.Abm => "1A",
        KeyChord.Am => "8A",
        KeyChord.B => "1B",
        KeyChord.Bb => "6B",
        KeyChord.Bbm => "3A",
        KeyChord.Bm => "10A",
        KeyChord.C => "8B",
        KeyChord.Cm => "5A",
        KeyChord.D => "10B",
        KeyChord.Db => "3B",
        KeyChord.Dm => "7A",
        KeyChord.Dbm => "12A",
        KeyChord.E => "12B",
        KeyChord.Eb => "5B",
        KeyChord.Ebm => "2A",
        KeyChord.Em => "9A",
        KeyChord.F => "7B",
        KeyChord.Fm => "4A",
        KeyChord.G => "9B",
        KeyChord.Gb => "2B",
        KeyChord.Gbm => "11A",
        KeyChord.Gm => "6A",
        _ => string.Empty
    };

    /// <summary>
    /// Converts a CamelotWheel to a KeyChord or returns "" if unable to do so
    /// </summary>
    /// <param name="camelotWheel">The camelot wheel notation to convert</param>
    /// <returns>The KeyChord equivalent if it exists otherwise empty string</returns>
    public static string CamelotWheelToChord(string camelotWheel) => camelotWheel switch
    {
        "1A" => "Abm",
        "2A" => "Ebm",
        "3A" => "Bbm",
        "4A" => "Fm",
        "5A" => "Cm",
        "6A" => "Gm",
        "7A" => "Dm",
        "8A" => "Am",
        "9A" => "Em",
        "10A" => "Bm",
        "11A" => "F#m",
        "12A" => "Dbm",
        "1B" => "B",
        "2B" => "F#",
        "3B" => "Db",
        "4B" => "Ab",
        "5B" => "Eb",
        "6B" => "Bb",
        "7B" => "F",
        "8B" => "C",
        "9B" => "G",
        "10B" => "D",
        "11B" => "A",
        "12B" => "E",
        _ => string.Empty
    };
}
