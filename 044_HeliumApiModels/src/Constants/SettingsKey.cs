/*
 * Holds one settings key as a compile-time string constant.
 */
namespace Helium.Api.Models.Constants;

public class SettingsKey
{
    public const string USE_SMALL_NAV_BAR = "USE_SMALL_NAV_BAR";
}
