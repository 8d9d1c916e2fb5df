/*
 * Describes one folder offered for adding to the database, with its index, id and selection flag.
 */
using System.IO;

namespace Helium.Abstractions.Models
{
    public class AddToDbFolder
    {
        public string FullPath { get; set; }

        public string DisplayPath
        {
            // Computed on each read from the last path segment; for example, C:\Music\Jazz gives
            // Jazz.
            get { return new DirectoryInfo(FullPath).Name; }
        }

        public int Index { get; set; }
        public bool Selected { get; set; }
        public int Id { get; set; }
    }
}
