using System.IO;
using System.Threading.Tasks;
using Helium.Library.Tests;
using ZalreLia;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Job: the tag editors' save (TrackViewRepository.UpdateTagsOnFiles) writes the edited tags,
    /// held in an ID3v2 cache copy of the file, into the track's row of a SQLite library.
    /// </summary>
    public class UpdateItemByCacheTests
    {
        [Fact]
        public async Task Sqlite_UpdateItemByCache_WritesTheCachedTagsToTheTrackRow()
        {
            using var library = new TestLibrary();
            var path = library.Mp3("Album/01.mp3", new Tag { Title = "Old", Artist = "Artist A", AlbumArtist = "Artist A", Album = "Album", Genre = "Rock", Track = 1 });
            var (files, pictures) = library.ScanFolder();
            var (add, _) = library.Scanner();
            await add.AddFilesToDatabase(new[] { library.MusicFolder }, files, pictures, -1);
            var repository = library.Repository();
            var songLength = repository.ExecuteScalar<int>("SELECT songlength FROM tblDetail");

            // The tag editor's save: the file's tags, edited, in an ID3v2 cache copy.
            var audioFile = (IMAudioFile)library.Factory.Load(path);
            audioFile.CopyActiveTagTypeToId3V2();
            audioFile.SetTitle("New");
            audioFile.SetGenre("Jazz");
            audioFile.SetLyrics("la la");
            var cache = Path.Combine(library.Folder, "01.id32");
            audioFile.SaveId3V2CacheAsFile(cache, true);

            library.UpdateDetail.UpdateItemByCache(cache, path, library.UpdateDetail.GetDetailIdByFilename(path));

            Assert.Equal("New|Jazz|1|" + songLength, repository.ExecuteScalar<string>("SELECT title || '|' || genre || '|' || haslyrics || '|' || songlength FROM tblDetail"));
            Assert.Equal("la la", repository.ExecuteScalar<string>("SELECT lyrics FROM tblLyrics"));
        }
    }
}
