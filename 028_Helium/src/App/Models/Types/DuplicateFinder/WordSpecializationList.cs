using System.Collections.Generic;

namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// Words (upper case) that make a title a special version for a library's duplicate finder.
    /// </summary>
    public class WordSpecializationList
    {
        public int LibraryId { get; set; }
        public List<string> SpecializationList { get; set; }
    }
}
