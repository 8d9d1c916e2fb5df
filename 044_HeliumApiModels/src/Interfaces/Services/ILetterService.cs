/*
 * Declares the index values returned as strings: starting letters for albums, artists, album
 * artists, labels and titles, ratings, and drill-down added or played dates by year, then month,
 * then day. Collections come back as AlbumCollection entities.
 */
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.Interfaces.Services;

public interface ILetterService
{
    Task<IEnumerable<string>> AlbumLetters();
    IEnumerable<string> ArtistLetters();
    IEnumerable<string> AlbumArtistLetters();
    IEnumerable<string> LabelLetters();
    IEnumerable<string> TitleLetters();
    IEnumerable<AlbumCollection> GetCollections();
    IEnumerable<string> GetRatings();
    Task<IEnumerable<string>> AddedYears();
    Task<IEnumerable<string>> AddedYearsMonths(int year);
    Task<IEnumerable<string>> AddedYearsMonthsDays(int year, int month);
    Task<IEnumerable<string>> PlayedYears();
    Task<IEnumerable<string>> PlayedYearsMonths(int year);
    Task<IEnumerable<string>> PlayedYearsMonthsDays(int year, int month);
}
