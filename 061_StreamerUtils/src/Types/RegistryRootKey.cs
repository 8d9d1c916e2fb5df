/*
 * Root hives RegistryHelper.GetExists accepts; current user is the only member.
 */
namespace Streamer.Utils.Types
{
    public enum RegistryRootKey
    {
        HKEY_CURRENT_USER = 0
    }
}
