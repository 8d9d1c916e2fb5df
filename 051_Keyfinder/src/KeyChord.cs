namespace Keyfinder;

/// <summary>
/// A musical key as the key detector reports it: the 24 major (plain name) and minor ("m")
/// keys, <see cref="None"/> when no key was found and <see cref="Silence"/> for silent audio.
/// Flats name the black keys (Db, not C#). <see cref="CamelotWheel"/> maps each key to its
/// Camelot notation; None and Silence have none.
/// </summary>
public enum KeyChord
{
    None = 0,
    A,
    Am,
    Bb,
    Bbm,
    B,
    Bm,
    C,
    Cm,
    Db,
    Dbm,
    D,
    Dm,
    Eb,
    Ebm,
    E,
    Em,
    F,
    Fm,
    Gb,
    Gbm,
    G,
    Gm,
    Ab,
    Abm,
    Silence,

    /// <summary>
    /// The detector's own name for <see cref="Silence"/>.
    /// </summary>
    KEYFINDER_KEY_SILENCE = Silence
}
