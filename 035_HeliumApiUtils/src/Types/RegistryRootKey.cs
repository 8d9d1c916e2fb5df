/*
 * Registry roots that RegistryHelper.GetExists understands; only the current user is listed.
 */
namespace Helium.Api.Utils.Types;

public enum RegistryRootKey {
  HKEY_CURRENT_USER,
}
