/*
 * Pairs a record id with a file's new name and its source name.
 */
namespace Helium.Abstractions.Types
{
    public class RenamedFile
    {
        public int Id { get; set; }
        public string Filename { get; set; }
        public string SourceFilename { get; set; }
    }
}
