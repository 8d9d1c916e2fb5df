/*
 * Plain pair of tag and source file names.
 */
namespace Helium.App.Types
{
    public class FileUpdatedItem
    {
        public string TagFilename { get; set; }
        public string SourceFilename { get; set; }
    }
}
