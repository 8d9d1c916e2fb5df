/*
 * Counts and lists duplicate tracks and albums in one library database. Each public method opens
 * its own Connection from the library's connection data and takes SQL text from
 * DuplicateFinderSqlRepository, with Advanced mode selecting a different track query. It then
 * executes the SQL and maps rows into Detail or Album objects. Track rows pass through
 * ExtendedReplace, which rewrites title and artist with a caller-supplied word dictionary while
 * keeping the raw values. The track detail methods also publish their SQL to
 * HeliumGlobal.Instance.ActiveSql, the only state shared beyond the call.
 */
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories.DuplicateFinder;

public class DuplicateFinderDal : RepositoryBase, Interfaces.IDuplicateFinderDal
{
    public DuplicateFinderDal(IConnection connection, IImLog log, IExtendedLogging extendedLogging, IConnectionProps dfConnectionProps, IFromGenerator fromGenerator) : base(connection, log, extendedLogging, dfConnectionProps, fromGenerator)
    {
    }

    /// <summary>
    /// Reads the first column of the first row as the count and returns 0 when the query yields no
    /// row. Convert.ToInt32 accepts any numeric type the provider returns for a count.
    /// </summary>
    public async Task<int> GetCountAsync(DuplicateFinderMode mode, LibraryConnection library)
    {
        await using var connection = new Connection(library.ConnectionData, ConnectionProps, Log);
        var query = QueryFormatter.FormatQuery((mode == DuplicateFinderMode.Advanced
            ? DuplicateFinderSqlRepository.GetTracksDupeArtTitCntNou()
            : DuplicateFinderSqlRepository.GetTracksDupeCntNou()), library.ConnectionData.DatabaseType);
        await using var dbReader = await ExecuteReaderAsync(query, connection);
        return await dbReader.ReadAsync() ? Convert.ToInt32(dbReader.GetValue(0)) : 0;
    }

    public async Task<int> GetCountAsync(int userId, DuplicateFinderMode mode, LibraryConnection library)
    {
        await using var connection = new Connection(library.ConnectionData, ConnectionProps, Log);
        var query = QueryFormatter.FormatQuery((mode == DuplicateFinderMode.Advanced
            ? DuplicateFinderSqlRepository.GetTracksDupeArtTitCnt()
            : DuplicateFinderSqlRepository.GetTracksDupeCnt()), library.ConnectionData.DatabaseType);
        var parameters = new List<DatabaseParameter> { new("@userid", userId) };
        await using var dbReader = await ExecuteReaderAsync(query, connection, parameters);
        return await dbReader.ReadAsync() ? Convert.ToInt32(dbReader.GetValue(0)) : 0;
    }

    /// <summary>
    /// Collects every returned row into a Detail list. The readers and connections are disposed
    /// when the return leaves the using blocks.
    /// </summary>
    public async Task<List<Detail>> GetDetailsAsync(DuplicateFinderMode mode, LibraryConnection library, Dictionary<string, string> replacementDictionary)
    {
        var dups = new List<Detail>();
        await using (var connection = new Connection(library.ConnectionData, ConnectionProps, Log))
        {
            var sql = QueryFormatter.FormatQuery((mode == DuplicateFinderMode.Advanced
                ? DuplicateFinderSqlRepository.GetTracksDupeArtTit()
                : DuplicateFinderSqlRepository.GetTracksDupeNou()), library.ConnectionData.DatabaseType);

            // Stored before execution, so the global holds this SQL even if the query then fails.
            HeliumGlobal.Instance.ActiveSql = sql;
            using (var connection2 = GetConnection)
            {
                await using var dbReader = await ExecuteReaderAsync(sql, connection);
                while (await dbReader.ReadAsync())
                {
                    GetValues(dbReader, dups, library, replacementDictionary);
                }
                return dups;
            }
        }
    }

    public async Task<List<Detail>> GetDetailsForUserAsync(int userId, DuplicateFinderMode mode, LibraryConnection library, Dictionary<string, string> replacementDictionary)
    {
        var dups = new List<Detail>();
        await using (var connection = new Connection(library.ConnectionData, ConnectionProps, Log))
        {
            var sql = QueryFormatter.FormatQuery((mode == DuplicateFinderMode.Advanced
                ? DuplicateFinderSqlRepository.GetTrackslDupeArtTit()
                : DuplicateFinderSqlRepository.GetTracksDupe()), library.ConnectionData.DatabaseType);

            HeliumGlobal.Instance.ActiveSql = sql;

            var parameters = new List<DatabaseParameter> { new("@userid", userId) };
            using (var connection2 = GetConnection)
            {
                await using var dbReader = await ExecuteReaderAsync(sql, connection, parameters);
                while (await dbReader.ReadAsync())
                {
                    GetValues(dbReader, dups, library, replacementDictionary);
                }
                return dups;
            }
        }
    }

    /// <summary>
    /// Replaces each dictionary key, as a whole word and ignoring case, with its value, or removes
    /// it when the value is empty. Keys enter the pattern unescaped, so they are read as regex
    /// syntax. Example: {"the": ""} turns "The Beatles" into " Beatles", then Trim gives "Beatles",
    /// while "Theory" is untouched because of the \b boundaries.
    /// </summary>
    private static string ExtendedReplace(string inp, Dictionary<string, string> replacementDictionary)
    {
        // An empty dictionary returns the input unchanged and untrimmed. Otherwise only the outer
        // spaces are trimmed, so inner double spaces left by a removal stay.
        if (replacementDictionary.Keys.Count == 0) return inp;
        foreach (var key in replacementDictionary.Keys)
        {
            if (key != null)
            {
                var oWord = string.IsNullOrEmpty(key) ? string.Empty : "\\b" + key + "\\b";
                var rWord = string.IsNullOrEmpty(replacementDictionary[key]) ? string.Empty : replacementDictionary[key];
                inp = Regex.Replace(inp, oWord, rWord, RegexOptions.IgnoreCase);
            }
        }
        return inp.Trim();
    }

    /// <summary>
    /// Relies on a fixed column order that every track query must return: 0 id, 1 title, 2 artist,
    /// 3 length, 4 bitrate, 5 path, 6 remix, 7 subtitle, 8 filename, 9 album, 10 year, 11 genre, 12
    /// rating. Title and Artist get the replacements, while OrgTitle and OrgArtist keep the raw
    /// database text.
    /// </summary>
    private static void GetValues(DbDataReader reader, List<Detail> dups, LibraryConnection library, Dictionary<string, string> replacementDictionary)
    {
        var title = DbHelpers.GetDbString(reader, 1);
        var artist = DbHelpers.GetDbString(reader, 2);
        var dupe = new Detail
        {
            Id = DbHelpers.GetDbInt(reader, 0),
            Title = ExtendedReplace(title, replacementDictionary),
            Artist = ExtendedReplace(artist, replacementDictionary),
            Songlength = DbHelpers.GetDbInt(reader, 3),
            Bitrate = DbHelpers.GetDbInt(reader, 4),
            Path = DbHelpers.GetDbString(reader, 5),
            Remix = DbHelpers.GetDbString(reader, 6),
            Subtitle = DbHelpers.GetDbString(reader, 7),
            Filename = DbHelpers.GetDbString(reader, 8),
            Album = DbHelpers.GetDbString(reader, 9),
            RelYear = DbHelpers.GetDbInt(reader, 10),
            Genre = DbHelpers.GetDbString(reader, 11),
            Rating = DbHelpers.GetDbByte(reader, 12),
            LibraryId = library.LibraryId,
            LibraryName = library.LibraryName,
            OrgTitle = title,
            OrgArtist = artist
        };
        dups.Add(dupe);
    }
    
    /// <summary>
    /// The album SQL runs as the repository returns it, without the database-type formatting that
    /// the track queries get.
    /// </summary>
    public async Task<int> GetAlbumCountAsync(DuplicateFinderMode mode, LibraryConnection library)
    {
        await using var connection = new Connection(library.ConnectionData, ConnectionProps, Log);
        var sql = DuplicateFinderSqlRepository.GetTracksDupeAlbCnt();
        await using var dbReader = await ExecuteReaderAsync(sql, connection);
        return await dbReader.ReadAsync() ? Convert.ToInt32(dbReader.GetValue(0)) : 0;
    }

    /// <summary>
    /// Wraps a subtitle in spaced parentheses, e.g. "Live" becomes " ( Live )".
    /// </summary>
    private const string SUBTITLE_FORMAT_ALBUMS = " ( {0} )";
    
    /// <summary>
    /// Maps each album row and skips rows that fail to map, so the list can be shorter than the
    /// result set.
    /// </summary>
    public async Task<List<Album>> GetAlbumsAsync(DuplicateFinderMode mode, LibraryConnection library)
    {
        var dupes = new List<Album>();
        await using (var connection = new Connection(library.ConnectionData, ConnectionProps, Log))
        {
            var sql = DuplicateFinderSqlRepository.GetAlbumsDupeAlb();

            using (var connection2 = GetConnection)
            {
                await using var dbReader = await ExecuteReaderAsync(sql, connection);
                while (await dbReader.ReadAsync())
                {
                    GetValues(dbReader, dupes, library);
                }
                return dupes;
            }
        }
    }

    /// <summary>
    /// Expects columns 0 id, 1 title, 2 subtitle, 3 album artist, 4 items, 5 length, 6 size, 7
    /// release type, 8 year, 9 series, 10 discs, 11 path, 12 bitrate. Any exception is logged as a
    /// warning and the row is dropped.
    /// </summary>
    private void GetValues(DbDataReader reader, List<Album> dupes, LibraryConnection library)
    {
        // Stays -1 in the warning when reading column 0 itself throws.
        var albumId = -1;
        try
        {
            // Read directly rather than through DbHelpers, so a null or non-integer id throws and
            // the row is skipped.
            albumId = reader.GetInt32(0);
            var dupe = new Album
            {
                AlbumId = albumId,
                Title = DbHelpers.GetDbString(reader, 1),
                SubTitle = DbHelpers.GetDbString(reader, 2),
                AlbumArtist = DbHelpers.GetDbString(reader, 3),
                AlbumItems = DbHelpers.GetDbInt(reader, 4),
                AlbumLength = DbHelpers.GetDbInt(reader, 5),
                AlbumSize = DbHelpers.GetDbInt(reader, 6),
                ReleaseType = DbHelpers.GetDbByte(reader, 7),
                ReleaseYear = DbHelpers.GetDbInt(reader, 8),
                PartOfSeries = DbHelpers.GetDbString(reader, 9),
                AlbumNumberOfDiscs = DbHelpers.GetDbInt(reader, 10),
                AlbumPath = DbHelpers.GetDbString(reader, 11),
                LibraryId = library.LibraryId,
                LibraryName = library.LibraryName,
                Bitrate = (int)DbHelpers.GetDbFloat(reader, 12)
            };
            dupe.CombinedTitle = GetAlbumTitleString(dupe.Title, dupe.SubTitle);
            dupes.Add(dupe);
        }
        catch (Exception ex)
        {
            Log.Warning($"Album with id {albumId} could not be read. {ex.Message}");
        }
    }

    /// <summary>
    /// Appends the formatted subtitle only when it is non-empty. For example, "Abbey Road" with
    /// "Remastered" gives "Abbey Road ( Remastered )", and an empty subtitle leaves the title
    /// alone.
    /// </summary>
    private static string GetAlbumTitleString(string title, string subtitle)
    {
        var output = new StringBuilder(title);
        if (!string.IsNullOrEmpty(subtitle)) output.Append(string.Format(SUBTITLE_FORMAT_ALBUMS, subtitle));
        return output.ToString();
    }
}
