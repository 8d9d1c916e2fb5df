/*
 * Settings enums for visuals and display: visualisation kind and switching mode, spectrogram
 * colour scheme and quality, waveform colour, replay gain mode, thumbnail size and aspect ratio,
 * and the RsbTabTypes tabs.
 */
namespace Helium.App.Models
{
    public enum VisualizationType
    {
        WaveFormMix = 0,
        WaveFormMono = 1,
        WaveFormTwoChannels = 2,
        Spectrogram = 3,
    }

    public enum VisModes
    {
        Single = 0,
        Cycle = 1,
        Slide = 2,
    }

    /// <summary>
    /// Warm to StarWarriors reuse 0 to 8, so each has the same value as Purple to Ice in order
    /// (Warm equals Purple, StarWarriors equals Ice). A stored number cannot tell the two name sets
    /// apart, and turning a value into text may give either name.
    /// </summary>
    public enum SpectogramColorScheme
    {
        Purple = 0,
        Fire = 1,
        GreenBlue = 2,
        Heat = 3,
        BluePink = 4,
        Rainbow = 5,
        Polar = 6,
        Hot = 7,
        Ice = 8,
        // The spectrogram's colour ramps (FftColorHelper.CreateColors), one for each palette the waveform's menu
        // offers (its tags 0-8), so the stored scheme always has a ramp.
        Warm = 0,
        WarmGrey = 1,
        Cool = 2,
        ForestDream = 3,
        RuddyRhubarb = 4,
        MoonlightInvestor = 5,
        AttackPlan = 6,
        BurningMan = 7,
        StarWarriors = 8,
    }

    /// <summary>
    /// Levels rise from Low at 1 to Extreme at 4, so comparing the numbers orders them; None is 0.
    /// </summary>
    public enum SpectogramQuality
    {
        None = 0,
        Low = 1,
        Medium = 2,
        Good = 3,
        Extreme = 4
    }

    public enum WaveFormColors
    {
        Auto = 0,
        DarkBlue = 1,
        Purple = 2,
        Pink = 3,
        Apricot = 4,
        Orange = 5,
        Cyan = 6,
        Lime = 7,
        LemonCurd = 8,
    }

    public enum ReplayGainModes
    {
        None = 0,
        TrackGain = 1,
        AlbumGain = 2,
    }

    public enum ThumbnailSize
    {
        Large = 0,
        Medium = 1,
        Small = 2
    }

    public enum ThumbnailRatios
    {
        Ratio1_1 = 0,
        Ratio4_3 = 1,
        Ratio16_9 = 2,
        Ratio16_10 = 3,
    }

    public enum RsbTabTypes
    {
        PlayQueue = 0,
        NowPlaying = 1,
        Lyrics = 2,
        Biography = 3,
        AlbumReview = 4,
        Visuals = 5,
        AiAssistant = 6,

        /// <summary>
        /// Undefined sits at 255, well clear of the tab values 0 to 6, so new tabs can take the
        /// next numbers without meeting it.
        /// </summary>
        Undefined = 255,
    }
}
