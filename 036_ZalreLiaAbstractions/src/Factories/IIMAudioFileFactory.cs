using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Abstractions.Factories
{
    /// <summary>
    /// Makes audio files that share the tag settings, custom field mapper and logger.
    /// </summary>
    public interface IIMAudioFileFactory
    {
        IIMAudioFile Create();
        IIMAudioFile Load(string filename);
        IIMAudioFile CreateWithID3v2TagModes();
    }
}
