/*
 * Declares label data access: lookups by name and id, label updates, parent and sublabel links,
 * picture paths, country creation and label-to-artist queries. Nearly every member returns a Task,
 * but CreateLabel returns its int synchronously.
 */
using System.Data.Common;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces;

public interface ILabelViewDal
{
    /// <summary>
    /// createIfNotExists defaults to false, so callers that omit it get the false case.
    /// </summary>
    Task<int> GetLabelIdAsync(string label, bool createIfNotExists = false);
    /// <summary>
    /// Both arguments are strings, so the filter reaches the query as text; GetLabelIdsAsync
    /// likewise takes its where argument as a string.
    /// </summary>
    Task<List<HeliumLabel>> GetLabelsAsync(string inStatement, string arg);
    Task<List<HeliumLabel>> GetLabelsAllAsync();
    /// <summary>
    /// Takes a DbDataReader that the caller supplies and positions, plus an int-to-string
    /// dictionary of countries used while reading.
    /// </summary>
    Task<HeliumLabel> GetLabelFromReaderAsync(DbDataReader reader, Dictionary<int, string> countries);
    Task<List<int>> GetLabelIdsAsync(string whereArg);
    Task UpdateLabelPicturePathAsync(int labelId, string newFilename);
    Task<int> CreateCountryAsync(string country);
    Task UpdateLabelInformationAsync(HeliumLabel label);
    Task<List<HeliumLabelContainer>> GetParentLabelsAsync();
    Task<List<string>> GetSublabelsAsync(int parentId);
    Task SetParentLabelForLabelAsync(string label, int parentId);
    Task<List<int>> GetSublabelsForLabelAsync(int parentId);
    Task<HeliumLabel> GetLabelOnlyAsync(int id);
    Task<List<LabelDetailMapper>> LabelDetailMapperAsync();
    int CreateLabel(string name);
    Task<List<int>> ArtistsFromLabelAsync(HeliumLabel label);
}
