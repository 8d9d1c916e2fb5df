/*
 * Holds the reference data of one library; the list starts empty, so items can be added without a
 * null check.
 */
using System.Collections.Generic;

namespace Helium.App.Models.Types.DuplicateFinder
{
    public class HeliumReferenceCollection
    {
        public HeliumReferenceCollection(int libraryId)
        {
            LibraryId = libraryId;
        }

        public int LibraryId { get; set; }
        public List<ReferenceData> ReferenceData { get; set; } = new List<ReferenceData>();
    }
}
