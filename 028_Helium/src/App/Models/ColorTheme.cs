/*
 * Two settings enums: one names the colour themes, the other the ways a background picture is
 * placed or tiled. Every member has an explicit number, so adding or reordering names never
 * changes an existing member's value.
 */
namespace Helium.App.Models
{
    public enum ColorTheme
    {
        DefaultDark = 0,
        WarmDark = 1,
        DefaultLight = 2,
        WarmLight = 3,
        Tokyonight = 4,
        Synthwave84 = 5,
        OsakaJade = 6,
        Darcula = 7,
        AyuDark = 8,
        ShadesOfPurple = 9,
        Gruvbox = 10,
        CatppuccinMocha = 11,
        Nord = 12,
        OneDarkPro = 13,
        RosePine = 14,
        ArcticDawn = 15,
    }

    public enum BackgroundPictureModes
    {
        None = 0,
        FillTop = 1,
        FillAboveCenter = 2,
        FillCenter = 3,
        FillBelowCenter = 4,
        FillBottom = 5,
        Center = 6,
        TileByXy = 7,
        TileByX = 8,
        TileHalf = 9,
    }
}
