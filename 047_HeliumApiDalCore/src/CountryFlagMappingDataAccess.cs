/*
 * Keeps country flag mappings as one JSON list in a file under the app data folder, reading the
 * whole file and rewriting all of it on every change. A single static semaphore is taken by every
 * public method, so within this process a read never overlaps a rewrite, and two adds cannot both
 * pick the same id.
 */
using System.Text.Json;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Json;
using Helium.Api.Utils.Helpers;

namespace Helium.Api.Dal.Core;

public class CountryFlagMappingDataAccess : ICountryFlagMappingDataAccess
{
    private readonly string _filePath =
        Path.Combine(FileSystemHelper.GetAppDataFolder(), "countryflagmappings.json");

    /// <summary>
    /// Static, so all instances share one lock on the same file.
    /// </summary>
    private static readonly SemaphoreSlim FileLock = new(1, 1);

    public IEnumerable<CountryFlagMapping> GetAll()
    {
        FileLock.Wait();

        try
        {
            return ReadAll();
        }
        finally
        {
            FileLock.Release();
        }
    }

    public void Add(CountryFlagMappingRequest countryFlagMappingRequest)
    {
        FileLock.Wait();

        try
        {
            List<CountryFlagMapping> mappings = ReadAll();
            // The next id is the highest existing id plus one, so ids 1 and 3 give 4, and a
            // deleted highest id gets reused.
            int nextId = mappings.Count == 0 ? 1 : mappings.Max(m => m.Id) + 1;
            mappings.Add(new CountryFlagMapping
            {
                Id = nextId,
                FlagCode = countryFlagMappingRequest.FlagCode,
                AliasName = countryFlagMappingRequest.AliasName
            });
            WriteAll(mappings);
        }
        finally
        {
            FileLock.Release();
        }
    }

    public void Delete(int id)
    {
        FileLock.Wait();

        try
        {
            List<CountryFlagMapping> mappings = ReadAll();
            // An unknown id removes nothing, yet the file is still rewritten.
            mappings.RemoveAll(m => m.Id == id);
            WriteAll(mappings);
        }
        finally
        {
            FileLock.Release();
        }
    }

    private List<CountryFlagMapping> ReadAll()
    {
        if (!File.Exists(_filePath))
        {
            // A missing file reads as an empty list, so the first Add starts at id 1.
            return [];
        }

        string json = File.ReadAllText(_filePath);
        return JsonSerializer.Deserialize<List<CountryFlagMapping>>(json, ApiJsonOptions.Default) ?? [];
    }

    private void WriteAll(List<CountryFlagMapping> mappings)
    {
        string? directory = Path.GetDirectoryName(_filePath);

        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        string json = JsonSerializer.Serialize(mappings, ApiJsonOptions.Default);
        string tempPath = _filePath + ".tmp";

        File.WriteAllText(tempPath, json);
        // Writing to a temporary file first and then moving it over the target means readers never
        // see a half-written file.
        File.Move(tempPath, _filePath, overwrite: true);
    }
}
