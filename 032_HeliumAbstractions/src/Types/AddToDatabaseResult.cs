/*
 * Reports an add operation's success flag, the number of files added and the ids of updated
 * artists.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Types
{
    public class AddToDatabaseResult
    {
        public bool OkResult { get; set; }

        public int FilesAdded { get; set; }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<int> UpdatedArtistIds { get; set; }
    }
}
