using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.AudioFormats.Ogg
{
    /// <summary>
    /// An Ogg Vorbis file: audio properties, Vorbis comments, and rewriting the comment header.
    /// </summary>
    public interface IOggVorbisAudioFile : IAudioFile, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        bool CanWriteTags { get; }
        void SaveTag(string filename, ITagPropertyGetter getter);
        void RemoveAllTags(string filename);
    }
}
