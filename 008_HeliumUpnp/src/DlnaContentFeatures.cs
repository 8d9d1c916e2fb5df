namespace Helium.Upnp;

/// <summary>
/// DLNA-specific HTTP header names and values sent on streamed media
/// responses to UPnP/DLNA renderers.
/// </summary>
internal static class DlnaContentFeatures
{
    /// <summary>
    /// The <c>contentFeatures.dlna.org</c> value used for an MP3 live stream.
    /// </summary>
    public const string Mp3LiveStream =
        "DLNA.ORG_PN=MP3;DLNA.ORG_OP=00;DLNA.ORG_CI=0;DLNA.ORG_FLAGS=01700000000000000000000000000000";

    /// <summary>
    /// Header names sent on streamed responses; renderers match them by exact name.
    /// </summary>
    public const string TransferModeHeader = "transferMode.dlna.org";
    public const string ContentFeaturesHeader = "contentFeatures.dlna.org";
    /// <summary>
    /// Value for the transferMode.dlna.org header on live streams.
    /// </summary>
    public const string StreamingTransferMode = "Streaming";
}
