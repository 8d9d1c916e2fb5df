/*
 * Declares lists for browsing. These are the letters for albums, artists, album artists and
 * labels, plus collections, ratings, and added or played dates narrowed by year, then month.
 */
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ILetterService
{
    IEnumerable<string> AlbumLetters();

    IEnumerable<string> ArtistLetters();

    IEnumerable<string> AlbumArtistLetters();

    IEnumerable<string> LabelLetters();

    IEnumerable<AlbumCollection> GetCollections();

    IEnumerable<string> GetRatings();

    IEnumerable<string> AddedYears();

    IEnumerable<string> AddedYearsMonths(int year);

    IEnumerable<string> AddedYearsMonthsDays(int year, int month);

    IEnumerable<string> PlayedYears();

    IEnumerable<string> PlayedYearsMonths(int year);

    IEnumerable<string> PlayedYearsMonthsDays(int year, int month);
}
