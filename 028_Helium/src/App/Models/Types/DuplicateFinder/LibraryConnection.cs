using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// A library database the duplicate finder searches: its id and name and how to connect to it.
    /// </summary>
    public class LibraryConnection
    {
        public int LibraryId { get; set; }
        public string LibraryName { get; set; }
        public IConnectionData ConnectionData { get; set; }
        /// <summary>The library the others are compared with when several are searched.</summary>
        public bool IsSource { get; set; }
    }
}
