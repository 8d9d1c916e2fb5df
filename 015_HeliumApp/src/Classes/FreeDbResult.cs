/*
 * Plain mutable value type grouping a list of titles with artist, album, genre and year.
 */
using System.Collections.Generic;

namespace Helium.App.Classes
{
    public struct FreeDbResult
    {
        /// <summary>
        /// Copying the struct copies only this reference, so copies share one list.
        /// </summary>
        public List<string> Titles;
        public string Artist;
        public string Album;
        public string Genre;
        public int Year;
    }
}
