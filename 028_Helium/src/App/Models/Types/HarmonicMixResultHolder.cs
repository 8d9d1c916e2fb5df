namespace Helium.App.Models.Types
{
    /// <summary>
    /// Result of a harmonic (key) mix of a playlist: whether the order had to jump between keys
    /// that do not mix, and the key where the first jump happened.
    /// </summary>
    public class HarmonicMixResultHolder
    {
        public bool HasGaps { get; set; }
        public string FailingKey { get; set; }
    }
}
