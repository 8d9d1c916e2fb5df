/*
 * Writes forty copies of one fixed frame to a new file and loads it through the given factory. It
 * then sets title, artist (also used as album artist), album, genre, year, publisher and track.
 * The tag is saved to a temporary ID3v2 cache file and then written into the audio file.
 */
using System.Collections.Generic;
using System.IO;
using ZalreLia;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Factories;

namespace Helium.Tests.Shared
{
    /// <summary>
    /// Writes an MP3 of silent MPEG-1 Layer III frames and tags it through the tag library (ID3v2.3).
    /// </summary>
    public static class TaggedMp3
    {
        public static void Write(IMAudioFileFactory factory, string path, string title, string artist, string album, string genre, int year, int track)
        {
            // Creates the parent folder first, so the path may point into a folder that does not
            // exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Only the first four bytes are set; the rest of the frame stays zero.
            var frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            frame[3] = 0x04;
            using (var stream = File.Create(path))
            {
                for (var i = 0; i < 40; i++)
                    stream.Write(frame, 0, frame.Length);
            }

            var audioFile = (IMAudioFile)factory.Load(path);
            // The active tag is copied to ID3v2 before editing, so the setters below change the
            // ID3v2 tag that gets saved.
            audioFile.CopyActiveTagTypeToId3V2();
            audioFile.SetTitle(title);
            audioFile.SetArtist(artist);
            audioFile.SetAlbum(album);
            audioFile.SetAlbumArtist(artist);
            audioFile.SetGenre(genre);
            audioFile.SetRecordingDate(new ImDate(year));
            // Saved as ID3v2.3, the release date travels in the "release date" TXXX frame.
            audioFile.SetTxxxFrames(new List<ZalreLia.TagFormats.ID3v2.Id3V2TXXXWXXXFrame>
            {
                new ZalreLia.TagFormats.ID3v2.Id3V2TXXXWXXXFrame("TXXX") { Description = "release date", Content = year.ToString() }
            });
            audioFile.SetPublisher("Test Label");
            audioFile.SetTrack(ImTrackNumber.Create(track, 0));
            var cache = path + ".id32";
            // The tag is saved to a side file first and then written into the audio file from a
            // freshly loaded copy. The side file is deleted afterwards.
            audioFile.SaveId3V2CacheAsFile(cache, true);
            ((IMAudioFile)factory.Load(path)).WriteTagsToFile(path, cache, string.Empty, string.Empty, false);
            File.Delete(cache);
        }
    }
}
