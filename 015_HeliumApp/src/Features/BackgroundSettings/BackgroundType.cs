/*
 * Two background sources; Artist is 0 and the default, Album is 1.
 */
namespace Helium.App.Features.BackgroundSettings;

public enum BackgroundType
{
    Artist,

    Album
}
