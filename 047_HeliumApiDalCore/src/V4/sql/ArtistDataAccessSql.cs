/*
 * Returns fixed SQL text for artist, country, biography and relation queries. Every value goes in
 * through @-named parameters, so the caller must supply a DatabaseParameter for each placeholder
 * in the chosen string.
 */
namespace Helium.Api.Dal.Core.V4.sql
{
    /// <summary>
    /// Queries of the current IArtistDataAccess members; values are passed as parameters.
    /// </summary>
    public static class ArtistDataAccessSql
    {
        public static string GetIdListByCountry()
        {
            // The inner join drops artists with no country, and results come back sorted by artist
            // name.
            return "SELECT tblArtists.Artist_ID FROM tblArtists INNER JOIN tblCountries ON tblCountries.Country_ID = tblArtists.Country_ID WHERE tblCountries.CountryName = @country ORDER BY tblArtists.ArtistName";
        }

        public static string GetAllCountryNames()
        {
            // Both NULL and empty country names are excluded, and DISTINCT collapses repeated
            // names.
            return "SELECT DISTINCT CountryName FROM tblCountries WHERE CountryName IS NOT NULL AND CountryName <> '' ORDER BY CountryName";
        }

        public static string GetCountryId()
        {
            return "SELECT Country_ID FROM tblCountries WHERE CountryName = @country";
        }

        public static string InsertCountry()
        {
            // The insert text does not check for an existing name; GetCountryId is the query that
            // can look one up first.
            return "INSERT INTO tblCountries (CountryName) VALUES (@country)";
        }

        public static string SetCountry()
        {
            return "UPDATE tblArtists SET Country_ID = @countryid WHERE Artist_ID = @artistid";
        }

        public static string GetBiography()
        {
            return "SELECT Biography FROM tblArtists WHERE Artist_ID = @artistid";
        }

        public static string GetHasBiography()
        {
            return "SELECT HasBiography FROM tblArtists WHERE Artist_ID = @artistid";
        }

        public static string SetBiography()
        {
            // Biography and its HasBiography flag are written in one statement, so this query
            // cannot update one without the other.
            return "UPDATE tblArtists SET Biography = @biography, HasBiography = @hasbiography WHERE Artist_ID = @artistid";
        }

        public static string SetIsArtist()
        {
            return "UPDATE tblArtists SET IsArtist = @isartist WHERE Artist_ID = @artistid";
        }

        public static string SetFormed()
        {
            return "UPDATE tblArtists SET Formed = @formed WHERE Artist_ID = @artistid";
        }

        public static string SetDisbanded()
        {
            return "UPDATE tblArtists SET Disbanded = @disbanded WHERE Artist_ID = @artistid";
        }

        public static string SetBornName()
        {
            return "UPDATE tblArtists SET BornName = @bornname WHERE Artist_ID = @artistid";
        }

        public static string GetArtistIdByName()
        {
            return "SELECT Artist_ID FROM tblArtists WHERE ArtistName = @name";
        }

        public static string InsertArtist()
        {
            // @name fills both ArtistName and ArtistSortorder, so a new artist sorts by its own
            // name. IsArtist starts at 1 and TotalItems at 0.
            return "INSERT INTO tblArtists (ArtistName, ArtistSortorder, IsArtist, TotalItems) VALUES (@name, @name, 1, 0)";
        }

        public static string GetRelation()
        {
            // A relation row is identified by all three values: artist, related artist and
            // relation type.
            return "SELECT ArtistRelation_ID FROM tblArtistRelations WHERE Artist_ID = @artistid AND RelatedArtist_ID = @relatedid AND RelationType = @relationtype";
        }

        public static string InsertRelation()
        {
            return "INSERT INTO tblArtistRelations (Artist_ID, RelatedArtist_ID, RelationType) VALUES (@artistid, @relatedid, @relationtype)";
        }

        public static string DeleteRelations()
        {
            // Deletes only rows where the artist is on the Artist_ID side; rows naming it as
            // RelatedArtist_ID stay.
            return "DELETE FROM tblArtistRelations WHERE Artist_ID = @artistid AND RelationType = @relationtype";
        }

        public static string GetArtistRelations()
        {
            // Joins on RelatedArtist_ID, so each row describes the other artist of the relation.
            // The LEFT JOIN keeps related artists without a country. Rows are grouped by relation
            // type, then sorted by name.
            return "SELECT tblArtists.Artist_ID, tblArtists.ArtistName, tblCountries.CountryName, tblArtists.IsArtist, tblArtists.ArtistPicturePath, tblArtists.Formed, tblArtists.Disbanded, tblArtists.TotalItems, tblArtistRelations.RelationType FROM tblArtistRelations INNER JOIN tblArtists ON tblArtists.Artist_ID = tblArtistRelations.RelatedArtist_ID LEFT JOIN tblCountries ON tblCountries.Country_ID = tblArtists.Country_ID WHERE tblArtistRelations.Artist_ID = @artistid ORDER BY tblArtistRelations.RelationType, tblArtists.ArtistName";
        }
    }
}
