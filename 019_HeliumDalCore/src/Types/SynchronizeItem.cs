/*
 * Mutable bag of public fields describing one file against a stored detail row: name, modification
 * time, size, detail and album IDs, artist and status flags; no logic.
 */
using System;

namespace Helium.Dal.Core.Types
{
    public class SynchronizeItem
    {
        public string        Filename;
        public DateTime      LastModified;
        public long          FileSize;
        public int           DetailId;
        public bool          MarkedForDelete;
        public bool          HasMultipleArtists;
        public string        Artist;
        public bool          NeedsUpdate;
        public int           Albumid;
        public bool          HasSubtracks;
    }
}
