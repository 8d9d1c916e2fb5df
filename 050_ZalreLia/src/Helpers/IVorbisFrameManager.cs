namespace ZalreLia.Helpers
{
    /// <summary>
    /// Loads and saves the Vorbis field-name mapping used by every Vorbis tag.
    /// </summary>
    public interface IVorbisFrameManager
    {
        void Init(string filename);
        void Save(string filename);
    }
}
