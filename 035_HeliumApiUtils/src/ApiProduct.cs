namespace Helium.Api.Utils;

/// <summary>
/// The product an API host serves.
/// </summary>
public enum ApiProduct {
  Helium,
  HeliumRemote,
  Remote,
  Streamer,
  Pro,
  OrangeMusic
}
