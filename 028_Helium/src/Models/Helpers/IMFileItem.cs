/*
 * Describes one file in an in-memory file list: its path, database id, position and changed flag.
 * Its unique id is used to build the paths of three temporary files under the global temp folder.
 */
using System.IO;

namespace Helium.Models.Helpers
{
    public class IMFileItem
    {
        public bool IsChanged { get; set; }
        public int DatabaseId { get; set; }
        public string Filename { get; set; }
        public string Uid { get; set; }
        public int Index { get; set; }

        public string TempFilename
        {
            get
            {
                // Each extension names a different temp file for the same item; Uid abc gives
                // abc.id32, abc.id31 and abc.l32. Items that share a Uid share these files.
                var filename = Uid + ".id32";
                return Path.Combine(HeliumGlobal.Instance.TempPath, filename);
            }
        }

        public string TempFilenameId3v1
        {
            get
            {
                var filename = Uid + ".id31";
                return Path.Combine(HeliumGlobal.Instance.TempPath, filename);
            }
        }

        public string TempFilenameLyrics32
        {
            get
            {
                var filename = Uid + ".l32";
                return Path.Combine(HeliumGlobal.Instance.TempPath, filename);
            }
        }
    }
}
