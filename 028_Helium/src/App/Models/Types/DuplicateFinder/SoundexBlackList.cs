using System.Collections.Generic;

namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// Words (upper case) a library's duplicate finder leaves out of the sound-alike comparison.
    /// </summary>
    public class SoundexBlackList
    {
        public int LibraryId { get; set; }
        public List<string> LibraryBlackList { get; set; }
    }
}
