/*
 * Named colour themes the user can choose for the interface.
 */
namespace Helium.App.Models;

public enum ColorTheme
{
    DefaultDark,
    WarmDark,
    DefaultLight,
    WarmLight,
    Tokyonight,
    Synthwave84,
    OsakaJade,
    Darcula,
    AyuDark,
    ShadesOfPurple,
    Gruvbox,
    CatppuccinMocha,
    Nord,
    OneDarkPro,
    RosePine,
    ArcticDawn
}
