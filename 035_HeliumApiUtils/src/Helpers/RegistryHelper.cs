/*
 * Thin wrappers over Windows registry reads, plus a byte XOR routine.
 */
using System.Runtime.Versioning;
using Helium.Api.Utils.Types;
using Microsoft.Win32;

namespace Helium.Api.Utils.Helpers;

[SupportedOSPlatform("windows")]
public class RegistryHelper {
  #region Constants

  private const string MASTER_KEY = "MASTER_KEY_PLACEHOLDER";

  #endregion

  #region Methods

  /// <summary>
  /// Only HKEY_CURRENT_USER is looked up; any other root yields false.
  /// </summary>
  public static bool GetExists(RegistryRootKey rootKey, string subKey) =>
    (rootKey == RegistryRootKey.HKEY_CURRENT_USER
      ? Registry.CurrentUser.OpenSubKey(subKey)
      : null) != null;

  public static string GetStringValue(string keyName, string valueName) =>
    (string) Registry.GetValue(keyName, valueName, "");

  /// <summary>
  /// A null result, as when the key is absent, falls back to defaultValue.
  /// </summary>
  public static int GetIntValue(string keyName, string valueName, int defaultValue = 0) =>
    (int?) Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;

  public static byte[] GetByteArray(string keyName, string valueName) => (byte[]) Registry.GetValue(
    keyName, valueName, Array.Empty<byte>());

  /// <summary>
  /// XORs each byte with the key character at the same index and overwrites the input array.
  /// Running it twice restores the original bytes.
  /// </summary>
  public static byte[] EncryptDecryptPassword(byte[] val) {
    for (int i = 0; i < val.Length; i++) {
      val[i] = Convert.ToByte(val[i] ^ MASTER_KEY[i]);
    }

    return val;
  }

  #endregion
}
