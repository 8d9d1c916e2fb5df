using System.Collections.Generic;
using System.Linq;
using Helium.App.Dal.Helpers;
using Helium.App.Features.Scripting;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using NeonScripting;
using NeonScripting.Models;

namespace Helium.App.Classes
{
    /// <summary>
    /// The library as scripts see it (INeonScriptDatabase): the cached albums, artists and tracks, and the updates
    /// scripts make to album/artist pictures, album paths and the files added to the library.
    /// </summary>
    public class NeonScriptDatabase : INeonScriptDatabase
    {
        private static ServiceLocator Locator => ServiceLocator.Instance;

        public List<NeonScriptAlbum> Albums => Locator.AlbumCache.Data.Values.Select(a => a.ToScriptAlbum()).ToList();

        public List<NeonScriptArtist> Artists => Locator.ArtistCache.Data.Values.Select(a => a.ToScriptArtist()).ToList();

        public List<NeonScriptTrack> Tracks => Locator.TracksCache.Data.Values.Select(t => t.ToScriptTrack()).ToList();

        public void UpdateArtistPicture(NeonScriptArtist artist, string filename)
        {
            var cached = Locator.ArtistViewBusiness.GetArtistByIdFromCache(artist.ArtistId);
            if (cached == null)
                return;
            cached.ArtistPicturePath = filename;
            Locator.ArtistViewBusiness.UpdateArtistInformation(cached);
            artist.ArtistPicturePath = filename;
        }

        public void UpdateAlbumPicture(NeonScriptAlbum album, string filename)
        {
            Locator.AlbumViewBusiness.UpdateAlbumPicturePath(album.AlbumId, filename);
            album.AlbumPicturePath = filename;
        }

        public void UpdateAlbumPath(NeonScriptAlbum album, string path)
        {
            Locator.Resolve<Helium.App.Dal.Interfaces.IAlbumViewDal>().UpdateAlbumPath(album.AlbumId, path);
            album.AlbumPath = path;
        }

        /// <summary>
        /// fromFile: the folder of the album's first track as the library holds it; else the path the database
        /// derives from the album's tracks.
        /// </summary>
        public string SuggestedAlbumPath(NeonScriptAlbum album, bool fromFile)
            => fromFile
                ? Locator.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId).Select(t => t.Path).FirstOrDefault() ?? string.Empty
                : Locator.Resolve<Helium.App.Dal.Interfaces.IAlbumViewDal>().UpdateAlbumPathAsync(album.AlbumId).GetAwaiter().GetResult();

        public int ActiveUserId => Helium.App.Models.HeliumGlobal.Instance.ActiveUserId;

        public string QuotedString(string data) => DatabaseHelper.QuotedString(data);

        public void AddFiles(List<string> filesToAdd)
        {
            var business = Locator.AddToDbBusiness;
            business.FilesToAdd = filesToAdd;
            business.AddFilesToDatabase(path => Locator.Resolve<IScriptLogViewModel>().AddToLog(path), out _);
        }
    }
}
