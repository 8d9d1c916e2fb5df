using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia
{
    /// <summary>
    /// Helpers shared by the tag formats: reading and writing strings and numbers in tag data,
    /// file attributes, ratings, qualities, dates and copying one tag's fields to another.
    /// </summary>
    public static class ImTagHelpers
    {
        private static readonly Encoding Latin1 = Encoding.Latin1;

        /// <summary>
        /// Whether bit number bit (0 = lowest) is set.
        /// </summary>
        public static bool GetBit(byte flags, int bit)
        {
            return (flags & (1 << bit)) != 0;
        }

        /// <summary>
        /// Writes a 32-bit big-endian number.
        /// </summary>
        public static void WriteSize(Stream stream, int size)
        {
            stream.WriteByte((byte)(size >> 24));
            stream.WriteByte((byte)(size >> 16));
            stream.WriteByte((byte)(size >> 8));
            stream.WriteByte((byte)size);
        }

        /// <summary>
        /// Writes a number as four bytes of seven bits each (ID3v2 sync-safe integer).
        /// </summary>
        public static void WriteSyncSafeInteger(Stream stream, int value)
        {
            stream.WriteByte((byte)((value >> 21) & 0x7F));
            stream.WriteByte((byte)((value >> 14) & 0x7F));
            stream.WriteByte((byte)((value >> 7) & 0x7F));
            stream.WriteByte((byte)(value & 0x7F));
        }

        public static void WriteNullTermination(Stream stream)
        {
            stream.WriteByte(0);
        }

        private static byte[] ReadBytes(Stream stream, int length)
        {
            if (length <= 0) return [];
            var buffer = new byte[length];
            int read = stream.Read(buffer, 0, length);
            if (read < length) Array.Resize(ref buffer, read);
            return buffer;
        }

        /// <summary>
        /// Reads length bytes as ISO-8859-1 text; one byte is one character.
        /// </summary>
        public static string GetFixedSizeString(Stream stream, int length)
        {
            return Latin1.GetString(ReadBytes(stream, length));
        }

        public static string GetFixedSizeStringUtf8(Stream stream, int length)
        {
            return Encoding.UTF8.GetString(ReadBytes(stream, length));
        }

        /// <summary>
        /// Reads length bytes of UTF-16 text; a byte order mark picks the byte order (little-endian
        /// without one) and is not part of the result.
        /// </summary>
        public static string GetFixedSizeStringUnicode(Stream stream, int length)
        {
            return DecodeUnicode(ReadBytes(stream, length));
        }

        public static string GetFixedSizeUnicodeStringWithEndianCheck(Stream stream, int length)
        {
            return DecodeUnicode(ReadBytes(stream, length));
        }

        private static string DecodeUnicode(byte[] data)
        {
            if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
                return Encoding.BigEndianUnicode.GetString(data, 2, (data.Length - 2) & ~1);
            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
                return Encoding.Unicode.GetString(data, 2, (data.Length - 2) & ~1);
            return Encoding.Unicode.GetString(data, 0, data.Length & ~1);
        }

        /// <summary>
        /// Reads ISO-8859-1 text up to and including a zero byte (or the end of the stream).
        /// </summary>
        public static string GetNullTerminatedString(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) > 0)
                bytes.Add((byte)b);
            return Latin1.GetString(bytes.ToArray());
        }

        /// <summary>
        /// Reads UTF-16 text, with an optional byte order mark, up to and including a zero
        /// character (two zero bytes).
        /// </summary>
        public static string GetNullTerminatedStringUnicode(Stream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                int b1 = stream.ReadByte();
                if (b1 < 0) break;
                int b2 = stream.ReadByte();
                if (b2 < 0) break;
                if (b1 == 0 && b2 == 0) break;
                bytes.Add((byte)b1);
                bytes.Add((byte)b2);
            }
            return DecodeUnicode(bytes.ToArray());
        }

        /// <summary>
        /// Bytes an ISO-8859-1 string takes with its zero terminator.
        /// </summary>
        public static int GetZeroStringLength(string data)
        {
            return (data ?? string.Empty).Length + 1;
        }

        /// <summary>
        /// Bytes a UTF-16 string with byte order mark takes, with or without its two-byte zero
        /// terminator.
        /// </summary>
        public static int GetLengthOfUnicodeBOMString(string data, bool nullTerminated)
        {
            return 2 + ((data ?? string.Empty).Length * 2) + (nullTerminated ? 2 : 0);
        }

        /// <summary>
        /// Whether the text holds a character that ISO-8859-1 cannot store.
        /// </summary>
        public static bool ContainsUnicodeCharacter(string data)
        {
            return !string.IsNullOrEmpty(data) && data.Any(c => c > 255);
        }

        /// <summary>
        /// Text read as single bytes that was really UTF-16 ("t\0e\0s\0t\0"): the zero bytes between
        /// the characters are dropped.
        /// </summary>
        public static string ExtendedNullReplace(string data)
        {
            if (string.IsNullOrEmpty(data) || data.IndexOf('\0') < 0)
                return data;
            var trimmed = data.TrimEnd('\0');
            var nulls = trimmed.Count(c => c == '\0');
            // Only when about every other character is a zero; a single zero separates values.
            if (nulls * 2 + 1 < trimmed.Length)
                return data;
            return trimmed.Replace("\0", string.Empty);
        }

        /// <summary>
        /// Drops zero characters and surrounding spaces.
        /// </summary>
        public static string ValidateString(string data)
        {
            return (data ?? string.Empty).Replace("\0", string.Empty).Trim();
        }

        /// <summary>
        /// The number as text, padded with leading zeros to width characters.
        /// </summary>
        public static string ZeroPadString(int value, int width)
        {
            return value.ToString().PadLeft(width, '0');
        }

        /// <summary>
        /// Copies count bytes from the source's position to the destination.
        /// </summary>
        public static void CopyStream(Stream source, Stream destination, long count)
        {
            var buffer = new byte[81920];
            while (count > 0)
            {
                int read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (read <= 0) break;
                destination.Write(buffer, 0, read);
                count -= read;
            }
        }

        public static bool FileIsReadOnly(string filename)
        {
            return File.Exists(filename) && new FileInfo(filename).IsReadOnly;
        }

        /// <summary>
        /// Returns true when the read-only attribute could be removed.
        /// </summary>
        public static bool RemoveReadOnlyAttribute(string filename)
        {
            try
            {
                new FileInfo(filename).IsReadOnly = false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void AddReadOnlyAttribute(string filename)
        {
            try
            {
                new FileInfo(filename).IsReadOnly = true;
            }
            catch (Exception)
            {
                // the file stays writable
            }
        }

        /// <summary>
        /// MIME type of a picture file extension, given with or without the dot.
        /// </summary>
        public static string GetMimeTypeFromExtension(string extension)
        {
            switch ((extension ?? string.Empty).TrimStart('.').ToLowerInvariant())
            {
                case "png":
                    return "image/png";
                case "gif":
                    return "image/gif";
                case "bmp":
                    return "image/bmp";
                case "tif":
                case "tiff":
                    return "image/tiff";
                default:
                    return "image/jpeg";
            }
        }

        /// <summary>
        /// APEv2 picture items are named "Cover Art (...)".
        /// </summary>
        public static bool IsPicture(string key)
        {
            return !string.IsNullOrEmpty(key) && key.StartsWith("Cover Art", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The audio file type a file name stands for, by its extension.
        /// </summary>
        public static AudioFileTypes ActiveFileTypeFromFilename(string filename)
        {
            switch (Path.GetExtension(filename ?? string.Empty).ToLowerInvariant())
            {
                case ".mp3":
                case ".mp2":
                case ".mp1":
                    return AudioFileTypes.MPEG;
                case ".ogg":
                case ".opus":
                    return AudioFileTypes.OGG;
                case ".oga":
                    return AudioFileTypes.Oga;
                case ".flac":
                    return AudioFileTypes.FLAC;
                case ".mpc":
                case ".mp+":
                    return AudioFileTypes.MPEGPlus;
                case ".wma":
                case ".asf":
                    return AudioFileTypes.WMA;
                case ".ape":
                    return AudioFileTypes.Monkey;
                case ".aac":
                    return AudioFileTypes.AAC;
                case ".id32":
                    return AudioFileTypes.Id3v2Cache;
                case ".m4a":
                case ".m4b":
                case ".mp4":
                    return AudioFileTypes.M4A;
                case ".cda":
                    return AudioFileTypes.CDA;
                case ".l32":
                    return AudioFileTypes.Lyrics3Cache;
                case ".wav":
                    return AudioFileTypes.WAVE;
                case ".wv":
                    return AudioFileTypes.WavePack;
                case ".aif":
                case ".aiff":
                    return AudioFileTypes.AIFF;
                case ".dsf":
                    return AudioFileTypes.DSF;
                case ".ac3":
                    return AudioFileTypes.Ac3;
                case ".mka":
                    return AudioFileTypes.MkA;
                default:
                    return AudioFileTypes.Unknown;
            }
        }

        /// <summary>
        /// A rating 0-10 (half stars) as stored by older versions is brought to the 0-255 scale;
        /// other values are returned unchanged.
        /// </summary>
        public static string UpsizeSmallRating(string rating)
        {
            if (!int.TryParse(rating, out var value) || value < 0 || value > 10)
                return rating;
            int[] steps =
            [
                ValviDexConstants.HELIUM_RATING_0, ValviDexConstants.HELIUM_RATING_0_5, ValviDexConstants.HELIUM_RATING_1,
                ValviDexConstants.HELIUM_RATING_1_5, ValviDexConstants.HELIUM_RATING_2, ValviDexConstants.HELIUM_RATING_2_5,
                ValviDexConstants.HELIUM_RATING_3, ValviDexConstants.HELIUM_RATING_3_5, ValviDexConstants.HELIUM_RATING_4,
                ValviDexConstants.HELIUM_RATING_4_5, ValviDexConstants.HELIUM_RATING_5
            ];
            return steps[value].ToString();
        }

        /// <summary>
        /// The rating of the user the settings point at: the forced user, the first rating for the
        /// default user, else the active user's. 0 when there is none.
        /// </summary>
        public static int GetRatingFromList(IIMTagSettings settings, IEnumerable<Id3V2POPMFrame> ratings)
        {
            var list = ratings?.ToList() ?? [];
            if (list.Count == 0)
                return 0;
            if (settings == null)
                return list[0].Rating;
            Id3V2POPMFrame popm;
            if (settings.ForceRatingUserId != -1)
            {
                var user = settings.UserManager?.GetUserById(settings.ForceRatingUserId);
                popm = user == null ? null : list.FirstOrDefault(k => k.EMail == user.UserName || user.Mappings.Contains(k.EMail));
            }
            else if (settings.IsDefaultUser)
            {
                popm = list[0];
            }
            else
            {
                popm = list.FirstOrDefault(k => k.EMail == settings.ActiveUserName);
            }
            return popm?.Rating ?? 0;
        }

        /// <summary>
        /// Quality as a number (APEv2 stores the enum value) or as its name.
        /// </summary>
        public static TrackQuality GetTrackQuality(string name)
        {
            if (int.TryParse(name, out var value) && Enum.IsDefined(typeof(TrackQuality), (byte)value) && value is >= 0 and <= 255)
                return (TrackQuality)value;
            return Enum.TryParse(name, true, out TrackQuality quality) ? quality : TrackQuality.Undefined;
        }

        /// <summary>
        /// The Songs-DB preference text for a quality; the reverse of Id3V2Helpers.MapQuality.
        /// </summary>
        public static string RemapQuality(TrackQuality quality)
        {
            switch (quality)
            {
                case TrackQuality.Excellent:
                    return "Excellent copy";
                case TrackQuality.VeryGood:
                    return "Very good copy";
                case TrackQuality.Good:
                    return "Good copy";
                case TrackQuality.Fair:
                    return "Fair copy";
                case TrackQuality.Poor:
                    return "Poor copy";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A date as tag text: "yyyy", "yyyy-MM", "yyyy-MM-dd", with the time when it has one
        /// ("yyyy-MM-dd hh:mm:ss", or with a "T" between date and time when spaceSeparator is
        /// false). An empty date gives an empty string.
        /// </summary>
        public static string GetDateTimeStringForSave(ImDate date, bool spaceSeparator = true)
        {
            if (date.Year <= 0)
                return string.Empty;
            var sb = new StringBuilder(date.Year.ToString("D4"));
            if (date.Month > 0)
            {
                sb.Append('-').Append(date.Month.ToString("D2"));
                if (date.Day > 0)
                {
                    sb.Append('-').Append(date.Day.ToString("D2"));
                    if (date.Hours > 0 || date.Minutes > 0 || date.Seconds > 0)
                    {
                        sb.Append(spaceSeparator ? ' ' : 'T');
                        sb.Append(date.Hours.ToString("D2")).Append(':').Append(date.Minutes.ToString("D2"))
                            .Append(':').Append(date.Seconds.ToString("D2"));
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Copies every field of one tag into another through its setters.
        /// </summary>
        public static void SetTagFieldsFromGetter(ITagPropertyGetter getter, ITagPropertySetter setter)
        {
            setter.SetArtist(getter.Artist);
            setter.SetTitle(getter.Title);
            setter.SetAlbum(getter.Album);
            setter.SetComment(getter.Comment);
            setter.SetTrack(ImTrackNumber.Create(getter.CurrentTrack, getter.TotalTracks));
            setter.SetCD(ImTrackNumber.Create(getter.CurrentCd, getter.TotalCds));
            setter.SetGenre(getter.Genre);
            setter.SetISRC(getter.ISRC);
            setter.SetLyrics(getter.Lyrics);
            setter.SetSubtitle(getter.Subtitle);
            setter.SetAlbumArtist(getter.AlbumArtist);
            setter.SetRemix(getter.Remix);
            setter.SetArtistSortOrder(getter.ArtistSortOrder);
            setter.SetAlbumSortOrder(getter.AlbumSortOrder);
            setter.SetTitleSortOrder(getter.TitleSortOrder);
            setter.SetBandOrchestra(getter.BandOrchestra);
            setter.SetBiography(getter.Biography);
            setter.SetBpm(getter.Bpm);
            setter.SetComposer(getter.Composer);
            setter.SetConductor(getter.Conductor);
            setter.SetCopyright(getter.Copyright);
            setter.SetEncodedBy(getter.EncodedBy);
            setter.SetLyricist(getter.Lyricist);
            setter.SetMood(getter.Mood);
            setter.SetOriginalFilename(getter.OriginalFilename);
            setter.SetPreference(getter.Preference);
            setter.SetPublisher(getter.Publisher);
            setter.SetSituation(getter.Situation);
            setter.SetStudio(getter.Studio);
            setter.SetTempo(getter.Tempo);
            setter.SetOriginalTitle(getter.OriginalTitle);
            setter.SetOriginalArtist(getter.OriginalArtist);
            setter.SetArtistUrl(getter.ArtistUrl);
            setter.SetAudioFileUrl(getter.AudioFileUrl);
            setter.SetOriginalLyricist(getter.OriginalLyricist);
            setter.SetLanguage(getter.Language);
            setter.SetPartOfSeries(getter.PartOfSeries);
            setter.SetSubtracks(getter.Subtracks);
            setter.SetRating(getter.Ratings);
            setter.SetObscure(getter.Obscure);
            setter.SetReleaseType(getter.ReleaseType);
            setter.SetQuality(getter.Quality);
            setter.SetAlbumSubtitle(getter.AlbumSubtitle);
            setter.SetMedia(getter.Media);
            setter.SetSoftwareSettings(getter.SoftwareSettings);
            setter.SetAlbumArtistSortOrder(getter.AlbumArtistSortOrder);
            setter.SetCustomTagField1(getter.CustomTagField1);
            setter.SetCustomTagField2(getter.CustomTagField2);
            setter.SetCustomTagField3(getter.CustomTagField3);
            setter.SetCustomTagField4(getter.CustomTagField4);
            setter.SetCustomTagField5(getter.CustomTagField5);
            setter.SetCustomTagField6(getter.CustomTagField6);
            setter.SetCustomTagField7(getter.CustomTagField7);
            setter.SetCustomTagField8(getter.CustomTagField8);
            setter.SetCustomTagField9(getter.CustomTagField9);
            setter.SetCustomTagField10(getter.CustomTagField10);
            setter.SetInitialKey(getter.InitialKey);
            setter.SetAlbumversion(getter.Albumversion);
            setter.SetContentGroupDescription(getter.ContentGroupDescription);
            setter.SetCommercialUrl(getter.CommercialUrl);
            setter.SetRadioStationUrl(getter.RadioStationUrl);
            setter.SetPublisherUrl(getter.PublisherUrl);
            setter.SetInvolvedPeoples(getter.InvolvedPeoples);
            setter.SetMusicianCreditsList(getter.MusicianCreditsList);
            setter.SetOwner(getter.Owner);
            setter.SetProducedNotice(getter.ProducedNotice);
            setter.SetCatalogNumber(getter.CatalogNumber);
            setter.SetMultipleArtists(getter.MultipleArtists);
            setter.SetOriginalRecordingDate(getter.OriginalRecordingDate);
            setter.SetRecordingDate(getter.RecordingDate);
            setter.SetTaggingTime(getter.TaggingTime);
            setter.SetReleaseDate(getter.ReleaseDate);
            setter.SetPuid(getter.Puid);
            setter.SetMusicBrainzArtistId(getter.MusicBrainzArtistId);
            setter.SetMusicBrainzAlbumId(getter.MusicBrainzAlbumId);
            setter.SetMusicBrainzRecordingId(getter.MusicBrainzRecordingId);
            setter.SetAcoustIdFingerprint(getter.AcoustIdFingerprint);
            setter.SetAcoustId(getter.AcoustId);
            setter.SetAccurateRipId(getter.AccurateRipId);
            setter.SetPictures(getter.Pictures ?? []);
        }
    }
}
