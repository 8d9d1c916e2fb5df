namespace Helium.Abstractions.Models
{
    /// <summary>
    /// A single find-and-replace pair for words.
    /// </summary>
    public class WordReplacement
    {
        public string Original { get; set; }
        public string Replacement { get; set; }
    }
}
