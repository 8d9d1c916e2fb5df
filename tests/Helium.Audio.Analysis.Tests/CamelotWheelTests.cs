/*
 * Checks both directions of the Camelot wheel mapping for all 24 keys: minor keys get the A side
 * and major keys the B side, and the name read back is spelled F# for 2B and F#m for 11A while
 * other keys keep flat names; None and silence give an empty code, and an empty code gives an
 * empty name.
 */
using Keyfinder;

namespace Helium.Audio.Analysis.Tests;

public class CamelotWheelTests
{
    [Theory]
    [InlineData(KeyChord.Abm, "1A", "Abm")]
    [InlineData(KeyChord.B, "1B", "B")]
    [InlineData(KeyChord.Ebm, "2A", "Ebm")]
    [InlineData(KeyChord.Gb, "2B", "F#")]
    [InlineData(KeyChord.Bbm, "3A", "Bbm")]
    [InlineData(KeyChord.Db, "3B", "Db")]
    [InlineData(KeyChord.Fm, "4A", "Fm")]
    [InlineData(KeyChord.Ab, "4B", "Ab")]
    [InlineData(KeyChord.Cm, "5A", "Cm")]
    [InlineData(KeyChord.Eb, "5B", "Eb")]
    [InlineData(KeyChord.Gm, "6A", "Gm")]
    [InlineData(KeyChord.Bb, "6B", "Bb")]
    [InlineData(KeyChord.Dm, "7A", "Dm")]
    [InlineData(KeyChord.F, "7B", "F")]
    [InlineData(KeyChord.Am, "8A", "Am")]
    [InlineData(KeyChord.C, "8B", "C")]
    [InlineData(KeyChord.Em, "9A", "Em")]
    [InlineData(KeyChord.G, "9B", "G")]
    [InlineData(KeyChord.Bm, "10A", "Bm")]
    [InlineData(KeyChord.D, "10B", "D")]
    [InlineData(KeyChord.Gbm, "11A", "F#m")]
    [InlineData(KeyChord.A, "11B", "A")]
    [InlineData(KeyChord.Dbm, "12A", "Dbm")]
    [InlineData(KeyChord.E, "12B", "E")]
    [InlineData(KeyChord.None, "", "")]
    [InlineData(KeyChord.KEYFINDER_KEY_SILENCE, "", "")]
    public void ConvertsBetweenKeyAndCamelot(KeyChord chord, string camelot, string chordName)
    {
        // Example: KeyChord.Gb gives "2B", and "2B" gives "F#", not "Gb", so the round trip
        // doesn't always return the enum's own name.
        Assert.Equal(camelot, CamelotWheel.KeyChordToCamelotWheel(chord));
        Assert.Equal(chordName, CamelotWheel.CamelotWheelToChord(camelot));
    }
}
