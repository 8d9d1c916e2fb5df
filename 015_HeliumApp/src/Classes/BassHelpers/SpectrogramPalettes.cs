/*
 * Defines the colour ramps available for the spectrogram as lists of (position, colour) stops and
 * selects one by enum value. Positions run in ascending order from 0.0 to 1.0.
 * SpectrogramRenderer.BuildPalette interpolates linearly between adjacent stops to fill its lookup
 * table, so a new ramp must keep that order and cover both ends. Every ramp except Fire starts at
 * black and reaches a dark slate (19, 28, 35) at 0.025, so the quietest levels stay close to the
 * background; Fire starts directly on that slate.
 */
using System.Windows.Media;

namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// Different spectrogram color palette definitions.
/// </summary>
public static class SpectrogramPalettes
{
    /// <summary>
    /// Fire has six stops and runs from slate through blue and brown to orange, pale yellow and a
    /// near-white top.
    /// </summary>
    public static readonly (double pos, Color color)[] Fire =
    [
        (0.000, Color.FromRgb(19, 28, 35  )),
        (0.025, Color.FromRgb(40, 59, 109 )),
        (0.333, Color.FromRgb(107,67, 44  )),
        (0.666, Color.FromRgb(253,113,56  )),
        (0.833, Color.FromRgb(252,225,144 )),
        (1.000, Color.FromRgb(255,255,248 ))
    ];
    public static readonly (double pos, Color color)[] Ocean =
    [
        (0.000, Color.FromRgb(  0,  0,  0)),
        (0.025, Color.FromRgb(19, 28, 35  )),
        (0.166, Color.FromRgb(  0, 17, 68)),
        (0.333, Color.FromRgb(  0,102,136)),
        (0.666, Color.FromRgb( 51,204,204)),
        (0.833, Color.FromRgb(153,221,255)),
        (1.000, Color.FromRgb(238,255,255))
    ];
    public static readonly (double pos, Color color)[] Forest =
    [
        (0.000, Color.FromRgb(  0,  0,  0)),
        (0.025, Color.FromRgb(19, 28, 35  )),
        (0.166, Color.FromRgb(  0, 51,  0)),
        (0.333, Color.FromRgb( 51,102, 51)),
        (0.666, Color.FromRgb(102,204,102)),
        (0.833, Color.FromRgb(204,255,153)),
        (1.000, Color.FromRgb(255,255,204))
    ];
    public static readonly (double pos, Color color)[] Sunset =
    [
        (0.000, Color.FromRgb(  0,  0,  0)),
        (0.025, Color.FromRgb(19, 28, 35  )),
        (0.166, Color.FromRgb( 51,  0, 85)),
        (0.333, Color.FromRgb(136,  0,136)),
        (0.666, Color.FromRgb(255, 85,153)),
        (0.833, Color.FromRgb(255,170,119)),
        (1.000, Color.FromRgb(255,255,238))
    ];
    public static readonly (double pos, Color color)[] Aurora =
    [
        (0.000, Color.FromRgb(  0,  0,  0)),
        (0.025, Color.FromRgb(19, 28, 35  )),
        (0.166, Color.FromRgb( 32, 16, 85)),
        (0.333, Color.FromRgb(  0,153,136)),
        (0.666, Color.FromRgb(153,255,102)),
        (0.833, Color.FromRgb(255,255,136)),
        (1.000, Color.FromRgb(255,238,255))
    ];
    /// <summary>
    /// Synthwave ends on pure cyan rather than a light tint, so the loudest levels turn cyan after
    /// the pink and magenta stops.
    /// </summary>
    public static readonly (double pos, Color color)[] Synthwave =
    [
        (0.000, Color.FromRgb(  0,  0,  0)),
        (0.025, Color.FromRgb(19, 28, 35  )),
        (0.166, Color.FromRgb( 30, 27, 75)),
        (0.333, Color.FromRgb( 92,  0,122)),
        (0.666, Color.FromRgb(255,  0,128)),
        (0.833, Color.FromRgb(255,126,252)),
        (1.000, Color.FromRgb(  0,255,255))
    ];
    /// <summary>
    /// Heat uses named WPF colours after the shared slate stop and peaks at pure red.
    /// </summary>
    public static readonly (double pos, Color color)[] Heat =
    [
        (0.000, Colors.Black),
        (0.025, Color.FromRgb(19, 28, 35  )),
        (0.166, Colors.RoyalBlue),
        (0.333, Colors.LightGreen),
        (0.666, Colors.Yellow),
        (0.833, Colors.Orange),
        (1.000, Colors.Red),
    ];
    /// <summary>
    /// Polar has nine stops and diverges: dark blue rises to near white around 0.45, then turns
    /// through pink to red at the top.
    /// </summary>
    public static readonly (double pos, Color color)[] Polar =
    [
        (0.000, Color.FromRgb(  0,  0,  0 )),
        (0.025, Color.FromRgb(19, 28, 35  )),
        (0.166, Color.FromRgb(  2,  2,102)), // dark blue
        (0.210, Color.FromRgb( 58, 43,255)), // bright blue
        (0.330, Color.FromRgb(135,129,255)), // blue/white
        (0.450, Color.FromRgb(224,223,255)), // white
        (0.670, Color.FromRgb(254,191,193)), // red/white
        (0.833, Color.FromRgb(252,103,108)), // bright red
        (1.000, Color.FromRgb(252, 24, 39)), // pure red
    ];



    /// <summary>
    /// Unrecognised enum values fall back to Fire. The static arrays themselves are returned, so a
    /// caller that changes an entry changes it for every later lookup.
    /// </summary>
    public static (double pos, Color color)[] GetPalette(SpectrogramPalette palette)
    {
        return palette switch
        {
            SpectrogramPalette.Fire => Fire,
            SpectrogramPalette.Ocean => Ocean,
            SpectrogramPalette.Forest => Forest,
            SpectrogramPalette.Sunset => Sunset,
            SpectrogramPalette.Aurora => Aurora,
            SpectrogramPalette.Synthwave => Synthwave,
            SpectrogramPalette.Heat => Heat,
            SpectrogramPalette.Polar => Polar,
            _ => Fire,
        };
    }
}
