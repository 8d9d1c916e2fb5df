/*
 * Reports the host operating system and whether DSF audio files are supported.
 */
namespace ZalreLia.Abstractions.Interfaces;

public enum HostPlatforms
{
    Windows,
    MacOs,
    Linux
}

public interface IPlatformProvider
{
    HostPlatforms GetHostPlatform { get;  }
    bool SupportsDsf { get;  }
}
