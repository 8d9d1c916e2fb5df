/*
 * Declares genre-view data access: reading genres, getting a set of integer ids for a text filter,
 * and creating, renaming and deleting styles and moving genres into a style.
 */
using System.Collections.Generic;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces
{
    public partial interface IGenreViewDal
    {
        IEnumerable<HeliumGenre> GetGenres { get; }
        HashSet<int> GetFilteredGenres(string filter);
        int CreateStyle(string styleName);
        void DeleteStyle(HeliumStyle style);
        void RenameStyle(string newName, int id);
        void MoveGenresToStyle(List<int> genres, int styleId);
    }
}
