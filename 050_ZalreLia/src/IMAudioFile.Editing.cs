using System.Globalization;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia
{
    public partial class IMAudioFile
    {
        // ID3v2 user text frames for the fields ID3v2 has no frame for.
        private const string TemperatureKey = "TEMPERATURE";
        private const string CdSubtitleKey = "CDSUBTITLE";
        private const string DiscogsArtistIdKey = "DISCOGS_ARTIST_ID";
        private const string DiscogsReleaseIdKey = "DISCOGS_RELEASE_ID";

        /// <summary>
        /// Starts editing: the fields as read now are copied into the ID3v2 cache tag, which from
        /// then on is read and written. An MPEG file's own ID3v2 tag is the cache as it is.
        /// </summary>
        public void CopyActiveTagTypeToId3V2()
        {
            if (_cacheMode)
                return;
            if (!(Id3V2Tag.Exists && WeightType == AudioFileTypes.MPEG))
            {
                // A file without any tag starts with an empty cache.
                var cache = new Id3V2Tag(_tagSettings, _customFieldMapper) { TagModes = TagModes, FastDecoding = _fastDecoding };
                if (PresentTagsAsByte != 0)
                    ImTagHelpers.SetTagFieldsFromGetter(this, cache);
                Id3V2Tag = cache;
            }
            _cacheMode = true;
        }

        /// <summary>
        /// Reads and writes only the ID3v2 cache tag from now on, without copying.
        /// </summary>
        public void ForceId3v2CacheMode()
        {
            _cacheMode = true;
        }

        private void EnsureCache()
        {
            if (!_cacheMode)
                CopyActiveTagTypeToId3V2();
        }

        /// <summary>
        /// Sets the rating (0-255) of the user the settings point at.
        /// </summary>
        public void SetRating(int rating)
        {
            EnsureCache();
            Id3V2Tag.SetRating(rating);
        }

        public void SetPlayCounter(int value)
        {
            EnsureCache();
            Id3V2Tag.SetPlayCounter(value);
        }

        public void SetCommFrames(IEnumerable<IId3V2CommFrame> commFrames)
        {
            EnsureCache();
            Id3V2Tag.SetCommFrames(commFrames);
        }

        public void SetTxxxFrames(List<Id3V2TXXXWXXXFrame> txxxFrames)
        {
            EnsureCache();
            Id3V2Tag.SetTxxxFrames(txxxFrames);
        }

        public void SetTemperature(float temperature)
        {
            SetTxxx(TemperatureKey, temperature.ToString(CultureInfo.InvariantCulture));
        }

        public void SetCdSubtitle(string cdSubtitle)
        {
            SetTxxx(CdSubtitleKey, cdSubtitle);
        }

        public void SetDiscogsArtistId(string id)
        {
            SetTxxx(DiscogsArtistIdKey, id);
        }

        public void SetDiscogsReleaseId(string id)
        {
            SetTxxx(DiscogsReleaseIdKey, id);
        }

        private void SetTxxx(string description, string content)
        {
            EnsureCache();
            var frame = Id3V2Tag.FindTxxxFrame(description);
            if (frame != null)
            {
                frame.Content = content ?? string.Empty;
                return;
            }
            if (string.IsNullOrEmpty(content))
                return;
            var frames = Id3V2Tag.TxxxFrames;
            frames.Add(new Id3V2TXXXWXXXFrame("TXXX") { Description = description, Content = content });
            Id3V2Tag.SetTxxxFrames(frames);
        }

        /// <summary>
        /// Keeps one comment: all comment frames go and the comment is set again.
        /// </summary>
        public void ClearMultipleComments()
        {
            EnsureCache();
            var comment = Id3V2Tag.Comment;
            Id3V2Tag.SetCommFrames([]);
            Id3V2Tag.SetComment(comment);
        }

        /// <summary>
        /// Removes all pictures and saves the ID3v2 cache, and the ID3v1 cache when the file has an
        /// ID3v1 tag.
        /// </summary>
        public void ClearPictures(string id3V2CacheFilename, string id3V1CacheFilename)
        {
            EnsureCache();
            Id3V2Tag.SetPictures([]);
            SaveId3V2CacheAsFile(id3V2CacheFilename, true);
            if (Id3V1Tag.Exists)
            {
                CopyToId3V1();
                SaveId3V1CacheAsFile(id3V1CacheFilename, true);
            }
        }

        /// <summary>
        /// Copies the fields ID3v1 can hold from the ID3v2 cache into the ID3v1 tag.
        /// </summary>
        public void CopyToId3V1()
        {
            EnsureCache();
            Id3V1Tag.SetTitle(Id3V2Tag.Title);
            Id3V1Tag.SetArtist(Id3V2Tag.Artist);
            Id3V1Tag.SetAlbum(Id3V2Tag.Album);
            Id3V1Tag.SetComment(Id3V2Tag.Comment);
            Id3V1Tag.SetGenre(Id3V2Tag.Genre);
            Id3V1Tag.SetTrack(ImTrackNumber.Create(Id3V2Tag.CurrentTrack, Id3V2Tag.TotalTracks));
            var date = Id3V2Tag.RecordingDate;
            if (date.Year <= 0)
                date = Id3V2Tag.ReleaseDate;
            Id3V1Tag.SetRecordingDate(date);
        }

        /// <summary>
        /// Writes the ID3v2 cache tag into a stream (from its start).
        /// </summary>
        public void SaveId3V2Cache(Stream stream)
        {
            EnsureCache();
            stream.SetLength(0);
            Id3V2Tag.TagModes = TagModes;
            Id3V2Tag.SaveToStream(stream);
            stream.Position = 0;
        }

        /// <summary>
        /// Writes the ID3v2 cache tag to a file (an empty file when the tag has no fields). With
        /// deleteExisting an existing file is deleted first.
        /// </summary>
        public void SaveId3V2CacheAsFile(string filename, bool deleteExisting = false)
        {
            using var memory = new MemoryStream();
            SaveId3V2Cache(memory);
            WriteCacheFile(filename, memory.ToArray(), deleteExisting);
        }

        /// <summary>
        /// Writes the 128-byte ID3v1 tag to a file.
        /// </summary>
        public void SaveId3V1CacheAsFile(string filename, bool deleteExisting = false)
        {
            using var memory = new MemoryStream();
            Id3V1Tag.SaveToStream(memory);
            WriteCacheFile(filename, memory.ToArray(), deleteExisting);
        }

        /// <summary>
        /// Writes the Lyrics3 tag to a file.
        /// </summary>
        public void SaveLyrics3V2CacheAsFile(string filename, bool deleteExisting = false)
        {
            using var memory = new MemoryStream();
            Lyrics3Tag.SaveToStream(memory);
            WriteCacheFile(filename, memory.ToArray(), deleteExisting);
        }

        private static void WriteCacheFile(string filename, byte[] data, bool deleteExisting)
        {
            if (deleteExisting && File.Exists(filename))
                File.Delete(filename);
            File.WriteAllBytes(filename, data);
        }
    }
}
