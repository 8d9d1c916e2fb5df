/*
 * Loads custom shader definitions from a shaders folder under the application data folder. Each
 * *.json manifest is visited in sorted path order and parsed into a raw item. A DTO is produced
 * only when the Id equals VisItem and ShaderFile names a file inside the folder; the DTO carries
 * that file's source text. IO, access and JSON errors on one manifest are logged as warnings and
 * that manifest is skipped, so the remaining manifests still load.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Helium.Api.Models.Json;
using Helium.Api.Utils.Helpers;

namespace Helium.Api.Logic.Services;

public class VfxShaderService : IVfxShaderService
{
    private readonly IImLog _log;

    private const string VisItemId = "VisItem";

    public VfxShaderService(IImLog log)
    {
        _log = log;
    }

    public System.Collections.Generic.List<VfxShaderDto> GetCustomShaders()
    {
        var shadersFolder = Path.GetFullPath(Path.Combine(FileSystemHelper.GetAppDataFolder(), "shaders"));
        // A missing folder yields an empty list rather than an error.
        if (!Directory.Exists(shadersFolder))
        {
            return new System.Collections.Generic.List<VfxShaderDto>();
        }

        var shaders = new System.Collections.Generic.List<VfxShaderDto>();
        foreach (var manifestFile in Directory.GetFiles(shadersFolder, "*.json").OrderBy(f => f))
        {
            try
            {
                var shader = ReadShader(shadersFolder, manifestFile);
                if (shader is not null)
                {
                    shaders.Add(shader);
                }
            }
            catch (IOException ioException)
            {
                // A missing shader file throws FileNotFoundException, which is an IOException, so
                // it is logged and skipped here like other read errors.
                LogSkipped(manifestFile, ioException.Message);
            }
            catch (System.UnauthorizedAccessException accessException)
            {
                LogSkipped(manifestFile, accessException.Message);
            }
            catch (JsonException jsonException)
            {
                LogSkipped(manifestFile, jsonException.Message);
            }
        }

        return shaders;
    }

    private void LogSkipped(string manifestFile, string reason)
    {
        _log.Warning($"Skipping VFX shader manifest {manifestFile}: {reason}");
    }

    private VfxShaderDto? ReadShader(string shadersFolder, string manifestFile)
    {
        var json = File.ReadAllText(manifestFile);
        var raw = JsonSerializer.Deserialize<RawVisItem>(json, ApiJsonOptions.Default);
        // A manifest holding JSON null, an Id other than VisItem, or a blank ShaderFile is dropped
        // without any warning.
        if (raw?.Id != VisItemId || string.IsNullOrWhiteSpace(raw.ShaderFile)) return null;

        // GetFullPath resolves .. segments, so a ShaderFile of ../x.glsl resolves outside the
        // folder and is rejected by the check below.
        var shaderPath = Path.GetFullPath(Path.Combine(shadersFolder, raw.ShaderFile));
        // Appending the separator stops a sibling folder such as shaders2 from passing the prefix
        // test. The comparison ignores case.
        if (!shaderPath.StartsWith(shadersFolder + Path.DirectorySeparatorChar, System.StringComparison.OrdinalIgnoreCase))
        {
            _log.Warning($"Skipping VFX shader manifest {manifestFile}: ShaderFile is outside the shaders folder.");
            return null;
        }

        // FinalPass is chosen by name only: a FinalShaderFile whose file name contains dof in any
        // case maps to dof, and anything else, including a missing value, maps to default. The
        // final shader file itself is never read.
        var finalPass = raw.FinalShaderFile ?? string.Empty;
        return new VfxShaderDto
        {
            Key = Path.GetFileName(manifestFile),
            Title = string.IsNullOrWhiteSpace(raw.Title) ? Path.GetFileNameWithoutExtension(manifestFile) : raw.Title,
            Fragment = File.ReadAllText(shaderPath),
            FinalPass = Path.GetFileName(finalPass).Contains("dof", System.StringComparison.OrdinalIgnoreCase) ? "dof" : "default",
            SkipPostProcessor = raw.SkipPostProcessor
        };
    }

    /// <summary>
    /// Holds the manifest JSON shape; how property names are matched depends on
    /// ApiJsonOptions.Default.
    /// </summary>
    private sealed class RawVisItem
    {
        public string? Id { get; init; }
        public string? Title { get; init; }
        public string? ShaderFile { get; init; }
        public string? FinalShaderFile { get; init; }
        public bool SkipPostProcessor { get; init; }
    }
}
