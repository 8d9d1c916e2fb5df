/*
 * Two plain property bags describe a detected script: whether it is valid, its name and its type,
 * with support flags on one and descriptive text on the other. Neither holds any logic.
 */
namespace Helium.App.Features.TagDownloader;

public class ScriptMetadata
{
    public bool ValidScript { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Each support flag stays false until it is set.
    /// </summary>
    public bool SupportsAlbumArtist { get; set; }
    public bool SupportsBarcode { get; set; }
    public bool SupportsCatalogNumber { get; set; }
    public ScriptType ScriptType { get; set; }
}

public class JsScriptMetadata
{
    public bool ValidScript { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Author { get; set; }
    public string Scope { get; set; }
    public ScriptType ScriptType { get; set; }
}
