namespace Helium.App.Models.Types
{
    /// <summary>
    /// The BPM window a detected tempo is folded into (HeliumGlobal.BpmRange holds it as int):
    /// Auto is 70-180, the others span from the first to the second number.
    /// </summary>
    public enum DjBpmRange
    {
        Auto = 0,
        Range_48_95,
        Range_58_115,
        Range_68_135,
        Range_78_155,
        Range_88_175,
        Range_98_195,
        Range_108_215,
        Range_118_235,
        Range_128_255,
    }
}
