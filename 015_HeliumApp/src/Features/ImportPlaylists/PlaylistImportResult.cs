namespace Helium.App.Features.ImportPlaylists;

/// <summary>
/// Outcome of a single playlist import operation.
/// </summary>
public record PlaylistImportResult(string Name, int Matched, int Total);
