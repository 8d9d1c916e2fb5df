/*
 * Reads genres through the genre data access and turns an unknown id into an exception.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Api.Logic.V4.Services
{
    public class GenreService : IGenreService
    {
        public GenreService(IGenreDataAccess genreDataAccess)
        {
            _genreDataAccess = genreDataAccess;
        }

        public Genre Get(int id)
        {
            // Finds the genre by loading the full genre list and scanning it, so every
            // single-genre lookup costs a full read. A missing id throws a plain Exception naming
            // the key instead of returning null.
            Genre? requestedGenre = _genreDataAccess.GetAll().FirstOrDefault(x => x.Id == id);
            if (requestedGenre == null)
            {
                throw new Exception($"Genre with the key {id} was not found.");
            }
            return requestedGenre;
        }
        public IEnumerable<Genre> GetAll()
        {
            return _genreDataAccess.GetAll();
        }

        private IGenreDataAccess _genreDataAccess;
    }
}
