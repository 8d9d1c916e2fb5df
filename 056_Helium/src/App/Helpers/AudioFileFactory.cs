using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using ZalreLia;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.App.Helpers;

public static class AudioFileFactory
{
    /// <summary>
    ///     Supply fastDecoding with true when you only need things like duration of the song
    /// </summary>
    /// <param name="fastDecoding">(default false)</param>
    public static IMAudioFile GetInstance(bool fastDecoding = false)
    {
        return new(
            HeliumGlobal.Instance.Id3V2TagModes,
            HeliumGlobal.Instance,
            HeliumGlobal.Instance,
            fastDecoding,
            ServiceLocator.Instance.Resolve<IImTagLogger>());
    }
}
