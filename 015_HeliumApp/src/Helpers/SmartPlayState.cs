/*
 * Three phases, with Start as zero and therefore the default value.
 */
namespace Helium.App.Helpers;

public enum SmartPlayState
{
    Start,
    Break,
    Outtro
}
