/*
 * Two-value enum whose members get the default values Streamer = 0 and Remote = 1.
 */
namespace Helium.Api.Utils;

public enum ProductScope {
  Streamer,
  Remote
}
