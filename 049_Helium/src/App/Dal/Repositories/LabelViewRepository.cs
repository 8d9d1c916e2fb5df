/*
 * Reads and writes record-label rows through SQL text chosen for the current database type, and
 * turns result rows into label models that carry a country name, a parent label name and an image
 * path. Most reads open a connection from GetConnection, run a reader and map columns by position.
 * _allLabelsDictionary is shared state: GetLabelsAsync and GetLabelsAllAsync reload it before
 * mapping rows so that GetLabelFromReaderAsync can turn a parent label id into a name. Creation
 * methods insert a row first and then query its id back by name.
 */
using System.Data.Common;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Types;
using Helium.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories;

public class LabelViewRepository : RepositoryBase, ILabelViewDal
{
    #region Variables
    /// <summary>
    /// Used only while mapping a row, to choose between a label's cached picture filename and the
    /// default label image.
    /// </summary>
    private IPictureCache _pictureCache;
    /// <summary>
    /// Map from label id to name for all labels. It starts empty and is replaced as a whole by
    /// GetLabelsAsync and GetLabelsAllAsync, so any other caller of GetLabelFromReaderAsync sees
    /// whatever map was loaded last.
    /// </summary>
    private Dictionary<int, string> _allLabelsDictionary;
    #endregion

    #region Init
    public LabelViewRepository(
        IConnection connection,
        IImLog log,
        IExtendedLogging extendedLogging,
        IPictureCache pictureCache,
        IConnectionProps connectionProps,
        IFromGenerator fromGenerator)
        : base(
        connection,
        log,
        extendedLogging,
        connectionProps,
        fromGenerator)
    {
        _pictureCache = pictureCache;
        _allLabelsDictionary = new Dictionary<int, string>();
    }
    #endregion

    #region Labels
    /// <summary>
    /// Returns -1 when the name is not found and createIfNotExists is false.
    /// </summary>
    public async Task<int> GetLabelIdAsync(string label, bool createIfNotExists = false)
    {
        var labelId = await InternalGetLabelIdAsync(label);

        // With the non-short-circuit & both operands are always evaluated, but for booleans the
        // result equals that of &&.
        if (labelId == -1 & createIfNotExists)
        {
            // InternalCreateLabel inserts and then reads the id back by name, so this can still be
            // -1 if the read-back finds no row.
            labelId = await InternalCreateLabel(label);
        }

        return labelId;
    }

    private async Task<int> InternalGetLabelIdAsync(string label)
    {
        var sql = LabelViewSqlRepository.GetLabelId(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelname", label)
        };
        // -1 is the not-found result and stays in place when the reader returns no rows; only the
        // first column of the first row is read.
        int res = -1;
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con, parameters);
            while (await reader.ReadAsync())
            {
                res = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                break;
            }
        }

        return res;
    }

    private async Task<int> InternalCreateLabel(string label)
    {
        var sql = LabelViewSqlRepository.CreateLabel(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelname", label)
        };
        await ExecNonQueryAsync(sql, parameters);
        // The id comes from a lookup by name after the insert, so with duplicate names it is
        // whichever row the query returns first.
        return await InternalGetLabelIdAsync(label);
    }

    public async Task<List<HeliumLabel>> GetLabelsAsync(string inStatement, string arg)
    {
        // The label map is reloaded first so that parent ids in the rows below resolve to current
        // names. Countries are loaded once and passed to every row.
        _allLabelsDictionary = await InternalGetAllLabels();
        var countries = await GetCountriesAsync();
        return await InternalGetCacheLabels(inStatement, countries);
    }

    private async Task<Dictionary<int, string>> InternalGetAllLabels()
    {
        var result = new Dictionary<int, string>();
        var sql = LabelViewSqlRepository.GetAllLabels(Connection.DatabaseType);
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                var id = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                var s = await DbHelpers.GetDbStringAsync(reader, 1);
                result[id] = s;
            }
        }
        return result;
    }

    private async Task<List<HeliumLabel>> InternalGetCacheLabels(string inStatement, Dictionary<int, string> countries)
    {
        // A null or empty filter returns an empty list without opening a connection.
        // GetLabelsAllAsync instead passes string.Empty straight to the SQL builder.
        if (string.IsNullOrEmpty(inStatement))
        {
            return new List<HeliumLabel>();
        }
        // The filter text goes to the SQL builder as an argument and is not bound as a
        // DatabaseParameter.
        var sql = LabelViewSqlRepository.GetCacheLabels(Connection.DatabaseType, inStatement);
        var res = new List<HeliumLabel>();
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                res.Add(await GetLabelFromReaderAsync(reader, countries));
            }
        }
        return res;
    }

    public async Task<List<HeliumLabel>> GetLabelsAllAsync()
    {
        _allLabelsDictionary = await InternalGetAllLabels();
        var countries = await GetCountriesAsync();
        return await InternalGetCacheLabelsNoWhere(countries);
    }

    private async Task<List<HeliumLabel>> InternalGetCacheLabelsNoWhere(Dictionary<int, string> countries)
    {
        // The same SQL builder is used with an empty filter, and there is no early return here.
        var sql = LabelViewSqlRepository.GetCacheLabels(Connection.DatabaseType, string.Empty);
        var res = new List<HeliumLabel>();
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                res.Add(await GetLabelFromReaderAsync(reader, countries));
            }
        }
        return res;
    }

    /// <summary>
    /// Builds a map from country id to country name. GetLabelFromReaderAsync uses it to turn a
    /// row's country id into a name.
    /// </summary>
    private async Task<Dictionary<int, string>> GetCountriesAsync()
    {
        var countries = new Dictionary<int, string>();
        var sql = LabelViewSqlRepository.GetCountries(Connection.DatabaseType);

        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                // Indexer assignment means a repeated id keeps the last name read and does not
                // throw, as Add would.
                countries[await DbHelpers.GetDbIntAsync(reader, 0, -1)] = await DbHelpers.GetDbStringAsync(reader, 1);
            }
        }

        return countries;
    }

    /// <summary>
    /// Expects the reader to be on a row with columns in this order: id, country id, name, url,
    /// picture path, contact info, parent id, formed, disbanded, profile.
    /// </summary>
    public async Task<HeliumLabel> GetLabelFromReaderAsync(DbDataReader reader, Dictionary<int, string> countries)
    {
        var item = new HeliumLabel()
        {
            LabelId = await DbHelpers.GetDbIntAsync(reader, 0, -1)
        };
        var labelCountry = await DbHelpers.GetDbIntAsync(reader, 1, -1);
        // Only positive ids are looked up, so 0 or -1 leave Country unset. A positive id that is
        // missing from countries throws KeyNotFoundException from the indexer.
        if (labelCountry > 0)
        {
            item.Country = countries[labelCountry];
        }
        item.LabelName = await DbHelpers.GetDbStringAsync(reader, 2);
        item.LabelUrl = await DbHelpers.GetDbStringAsync(reader, 3);
        item.LabelPicturePath = await DbHelpers.GetDbStringAsync(reader, 4);
        item.ContactInfo = await DbHelpers.GetDbStringAsync(reader, 5);
        var parentLabel = await DbHelpers.GetDbIntAsync(reader, 6, -1);
        // TryGetValue leaves ParentLabel unset when the parent id is -1 or absent from the map.
        // For example, parent 7 with a map of {7: "X"} gives "X".
        if (_allLabelsDictionary.TryGetValue(parentLabel, out var labelName))
        {
            item.ParentLabel = labelName;
        }

        item.Formed = await DbHelpers.GetDbIntAsync(reader, 7, -1);
        item.Disbanded = await DbHelpers.GetDbIntAsync(reader, 8, -1);
        item.Profile = await DbHelpers.GetDbStringAsync(reader, 9);

        // The stored path only decides which branch runs. A non-empty path gives a cache filename
        // keyed by the label id, and an empty one gives the default label image.
        item.LabelImage = !string.IsNullOrEmpty(item.LabelPicturePath)
            ? _pictureCache.GetPictureCacheFilename(item.LabelId, ImageCacheType.Label)
            : _pictureCache.GetDefaultImagePath(ImageCacheType.Label);
        return item;
    }

    public async Task<List<int>> GetLabelIdsAsync(string whereArg)
    {
        Helium.Dal.Core.Connection.ClearConnectionPool();
        // whereArg is handed to the SQL builder as text, not as a parameter.
        var sql = LabelViewSqlRepository.GetLabelIds(Connection.DatabaseType, whereArg);
        var res = new List<int>();
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
            }
        }
        return res;
    }

    /// <summary>
    /// Changes only the stored picture path. HeliumLabel objects already built keep their old
    /// LabelImage.
    /// </summary>
    public async Task UpdateLabelPicturePathAsync(int labelId, string newFilename)
    {
        var sql = LabelViewSqlRepository.UpdateLabelPicture(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelid", labelId),
            new DatabaseParameter("@path", newFilename)
        };
        await ExecNonQueryAsync(sql, parameters);
    }

    public async Task<int> CreateCountryAsync(string country)
    {
        var sql = LabelViewSqlRepository.CreateCountry(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@country", country)
        };
        await ExecNonQueryAsync(sql, parameters);
        // The id is read back by name after the insert, and -1 means no matching row was found.
        return await InternalGetCountryIdByName(country);
    }

    private async Task<int> InternalGetCountryIdByName(string country)
    {
        var sql = LabelViewSqlRepository.GetCountryIdByName(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@country", country)
        };
        int res = -1;
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con, parameters);
            while (await reader.ReadAsync())
            {
                res = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// A non-empty ParentLabel is resolved to an id and created if it is missing, so saving a label
    /// can insert a new label row. An empty parent is stored as NULL.
    /// </summary>
    public async Task UpdateLabelInformationAsync(HeliumLabel label)
    {
        int parentId = -1;
        if (!string.IsNullOrEmpty(label.ParentLabel))
        {
            parentId = await GetLabelIdAsync(label.ParentLabel, true);
        }

        var sql = LabelViewSqlRepository.UpdateLabelInfo(Connection.DatabaseType);
        var parameters = GetLabelParameters(label, parentId);
        // Runs synchronously on its own connection before the task completes.
        ExecNonQueryUsingNewConnection(sql, parameters);
    }

    private static List<DatabaseParameter> GetLabelParameters(HeliumLabel label, int parentLabelId)
    {
        // A CountryId of -1 becomes DBNull, so the column is stored as NULL rather than -1.
        object country = label.CountryId == -1 ? DBNull.Value : label.CountryId;
        object parentLabel = parentLabelId == -1 ? DBNull.Value : parentLabelId;
        string contact = DbHelpers.EmptyStr(label.ContactInfo);
        // Contact info is cut to 254 characters. For example, a 300-character value keeps its
        // first 254. Formed and Disbanded are passed unchanged, including -1.
        string c = contact.Length > 254
            ? contact.Substring(0, 254)
            : contact;

        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelId", label.LabelId),
            new DatabaseParameter("@countryId", country),
            new DatabaseParameter("@profile", DbHelpers.EmptyStr(label.Profile)),
            new DatabaseParameter("@formed", label.Formed),
            new DatabaseParameter("@disbanded", label.Disbanded),
            new DatabaseParameter("@labelUrl", DbHelpers.EmptyStr(label.LabelUrl)),
            new DatabaseParameter("@contactInfo", c),
            new DatabaseParameter("@parentLabel", parentLabel)
        };

        return parameters;
    }

    /// <summary>
    /// Uses the same all-labels query as InternalGetAllLabels and returns every label as an id and
    /// name pair, not only labels that have sublabels.
    /// </summary>
    public async Task<List<HeliumLabelContainer>> GetParentLabelsAsync()
    {
        var res = new List<HeliumLabelContainer>();

        var sql = LabelViewSqlRepository.GetAllLabels(Connection.DatabaseType);
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                res.Add(new HeliumLabelContainer
                {
                    Id = await DbHelpers.GetDbIntAsync(reader, 0, -1),
                    DisplayName = await DbHelpers.GetDbStringAsync(reader, 1)
                });
            }
        }

        return res;
    }

    /// <summary>
    /// Returns sublabel names for a parent id. GetSublabelsForLabelAsync returns ids from a
    /// different query.
    /// </summary>
    public async Task<List<string>> GetSublabelsAsync(int parentId)
    {
        var res = new List<string>();
        var sql = LabelViewSqlRepository.GetSubLabels(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@parentlabel", parentId)
        };
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con, parameters);
            while (await reader.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbStringAsync(reader, 0));
            }
        }

        return res;
    }

    public async Task SetParentLabelForLabelAsync(string label, int parentId)
    {
        // The lookup here uses the GetLabelIdByName SQL through a scalar call, not the
        // reader-based GetLabelId path.
        var labelId = await GetLabelIdByName(label);
        // The label is created only when the lookup yields -1. parentId is passed on without any
        // check.
        if (labelId == -1)
        {
            // create it
            labelId = await InternalCreateLabel(label);
        }

        await InternalSetParentLabel(parentId, labelId);
    }

    private async Task InternalSetParentLabel(int parentId, int labelId)
    {
        var sql = LabelViewSqlRepository.SetParentLabel(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@parentid", parentId),
            new DatabaseParameter("@labelid", labelId)
        };

        await ExecNonQueryAsync(sql, parameters);
    }

    private async Task<int> GetLabelIdByName(string label)
    {
        var sql = LabelViewSqlRepository.GetLabelIdByName(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelname", label)
        };
        return await ExecuteScalarAsIntAsync(sql, parameters);
    }

    public async Task<List<int>> GetSublabelsForLabelAsync(int parentId)
    {
        var res = new List<int>();
        var sql = LabelViewSqlRepository.GetSubLabelsForParentLabel(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@parentlabel", parentId)
        };
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con, parameters);
            while (await reader.ReadAsync())
            {
                res.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
            }
        }

        return res;
    }

    public async Task<HeliumLabel> GetLabelOnlyAsync(int id)
    {
        // Stays null and is returned as null when no row matches, even though the declared return
        // type is not nullable.
        HeliumLabel? res = null;
        var countries = await GetCountriesAsync();
        // The id is given to the SQL builder as text. The label map is not reloaded here, so
        // ParentLabel depends on the map loaded last.
        var sql = LabelViewSqlRepository.GetLabelsNoDetail(Connection.DatabaseType, id.ToString());
        using (var con = GetConnection)
        {
            using var reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                res = await GetLabelFromReaderAsync(reader, countries);
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// Returns one label id and detail id pair per row, with no grouping, so a label id can appear
    /// many times.
    /// </summary>
    public async Task<List<LabelDetailMapper>> LabelDetailMapperAsync()
    {
        var res = new List<LabelDetailMapper>();
        var sql = LabelViewSqlRepository.GetLabelDetailMapper(Connection.DatabaseType);
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                res.Add(new LabelDetailMapper
                {
                    LabelId = await DbHelpers.GetDbIntAsync(reader, 0, -1),
                    DetailId = await DbHelpers.GetDbIntAsync(reader, 1, -1)
                });
            }
        }

        return res;
    }

    /// <summary>
    /// Inserts without first checking whether the label exists, then looks the id up by the name as
    /// passed in. For a name of 64 or more characters the row is stored cut to 63, and the lookup
    /// uses the same cut name. If the fallback ran, the lookup also uses the original name, not
    /// "Unknown".
    /// </summary>
    public int CreateLabel(string label)
    {
        if (label.Length >= 64)
        {
            label = label.Substring(0, 63);
        }
        // This call is synchronous and uses a new connection, unlike the async creation path used
        // by GetLabelIdAsync.
        InternalCreateLabelWithFallback(label);
        return InternalGetLabelId(label);
    }

    private void InternalCreateLabelWithFallback(string label)
    {
        // If the label is too long, just cap it at 63 characters.
        if (label.Length >= 64)
        {
            label = label.Substring(0, 63);
        }

        var sql = LabelViewSqlRepository.CreateLabel(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelname", label)
        };
        // If the insert fails, the warning is logged and one retry inserts "Unknown". An exception
        // from that retry is not caught and reaches the caller.
        try
        {
            ExecNonQueryUsingNewConnection(sql, parameters);
        }
        catch (Exception e)
        {
            Log.Warning("Unable to create label: *" + label + "* - " + e.Message);
            parameters = [new DatabaseParameter("@labelname", "Unknown")];
            ExecNonQueryUsingNewConnection(sql, parameters);
        }
    }

    /// <summary>
    /// Synchronous counterpart of InternalGetLabelIdAsync. It returns the scalar from the
    /// GetLabelId query instead of reading rows.
    /// </summary>
    private int InternalGetLabelId(string label)
    {
        var sql = LabelViewSqlRepository.GetLabelId(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelname", label)
        };
        return ExecuteScalarAsInt(sql, parameters);
    }

    /// <summary>
    /// Collects the artist ids linked to the label's LabelId, one per row.
    /// </summary>
    public async Task<List<int>> ArtistsFromLabelAsync(HeliumLabel label)
    {
        var sql = LabelViewSqlRepository.GetArtistsFromLabel(Connection.DatabaseType);
        var parameters = new List<DatabaseParameter>
        {
            new DatabaseParameter("@labelid", label.LabelId)
        };
        var returnList = new List<int>();
        using (var con = GetConnection)
        {
            using DbDataReader reader = await ExecuteReaderAsync(sql, con, parameters);
            while (await reader.ReadAsync())
            {
                // This uses the synchronous GetDbInt without a fallback argument, unlike the async
                // reads with -1 elsewhere in the class.
                returnList.Add(DbHelpers.GetDbInt(reader, 0));
            }
        }

        return returnList;
    }
    #endregion
}
