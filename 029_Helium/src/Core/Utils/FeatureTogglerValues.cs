namespace Helium.Core.Utils;

/// <summary>
/// All switches default to off, the set used for unlisted editions.
/// </summary>
public record FeatureTogglerValues
{
    
    /// <summary>
    /// When enabled, open "Cast to device" in the menu to be able to cast the current song to a device. <br/>
    /// Compatible with pretty much every UPNP streaming device. <br/>
    /// Not technically a feature of 17 or lower.
    /// </summary>
    public bool UpnpCastEnabled { get; init; }

    /// <summary>
    /// The AI assistant tab and its options.
    /// </summary>
    public bool AiEnabled { get; init; }

    /// <summary>
    /// Artist credits on the artist details view and their import while adding files.
    /// </summary>
    public bool ArtistCreditsEnabled { get; init; }
}
