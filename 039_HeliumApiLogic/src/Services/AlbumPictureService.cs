/*
 * Finds album cover candidates on Discogs and stores a chosen image as an album's cover on disk.
 * SearchDiscogsCandidates fills in a missing artist or title from the stored album, searches
 * Discogs, downloads release documents and collects full-size image URLs under fixed caps. It logs
 * and swallows failures, so callers get a list that may be empty. SetPictureFromUrl downloads to a
 * temp file and passes the bytes to SetPictureFromBytes, which decodes them to validate, removes
 * the album's old files, writes the new file, records its path and invalidates the album cache.
 * ClearPicture runs the same cleanup and stores a null path.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Helium.Downloading.Discogs;
using DiscogsPlugin;
using DiscogsPlugin.Types;
using BrateRix.Abstractions.Entities;
using SixLabors.ImageSharp;
using System.Text.Json;

namespace Helium.Api.Logic.Services
{
    public class AlbumPictureService : IAlbumPictureService
    {
        private readonly IAlbumDataAccess albumDataAccess;
        private readonly IAlbumService albumService;
        private readonly IImageDataAccess imageDataAccess;
        private readonly IImagePathHelper imagePathHelper;
        private readonly IImLog log;
        /// <summary>
        /// Only the first six search results are inspected, and each one costs a document download.
        /// </summary>
        private const int MaxReleasesToInspect = 6;
        /// <summary>
        /// Cap on returned candidates, checked before each release and inside each image loop, so
        /// the list never holds more than 30.
        /// </summary>
        private const int MaxCandidates = 30;
        /// <summary>
        /// Case-insensitive camelCase options used to deserialize release documents; kept static so
        /// every call reuses them.
        /// </summary>
        private static readonly JsonSerializerOptions JsonSerializerOptions = new() { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

        public AlbumPictureService(IAlbumDataAccess albumDataAccess, IAlbumService albumService, IImageDataAccess imageDataAccess, IImagePathHelper imagePathHelper, IImLog log)
        {
            this.albumDataAccess = albumDataAccess;
            this.albumService = albumService;
            this.imageDataAccess = imageDataAccess;
            this.imagePathHelper = imagePathHelper;
            this.log = log;
        }

        public async Task<List<AlbumPictureCandidate>> SearchDiscogsCandidates(int albumId, AlbumPictureSearchRequest request)
        {
            List<AlbumPictureCandidate> candidates = new();
            try
            {
                string? artist = request?.Artist;
                string? albumTitle = request?.Album;
                // The stored album is read only when a field is missing, and request values win.
                // For example, request Artist "X" with a blank Album keeps "X" and takes the title
                // from the album record.
                if (string.IsNullOrWhiteSpace(artist) || string.IsNullOrWhiteSpace(albumTitle))
                {
                    Album? album = (await this.albumDataAccess.GetByIdListAsync(new[] { albumId })).FirstOrDefault();
                    if (album == null)
                        return candidates;
                    if (string.IsNullOrWhiteSpace(artist))
                        artist = album.AlbumArtist;
                    if (string.IsNullOrWhiteSpace(albumTitle))
                        albumTitle = album.Title;
                }
                // Only the title is required; an artist that is still empty is searched as an
                // empty string.
                if (string.IsNullOrWhiteSpace(albumTitle))
                    return candidates;
                // A null artist becomes an empty string before it is passed through
                // VariousArtistsToVarious.
                artist = DiscogsHelper.VariousArtistsToVarious(artist ?? string.Empty);
                DiscogsAlbumService discogsAlbumService = new(null);
                List<PluginTrackSearchResult> searchResults = await discogsAlbumService.Search(artist, albumTitle, 0);
                foreach (PluginTrackSearchResult result in searchResults.Take(MaxReleasesToInspect))
                {
                    if (candidates.Count >= MaxCandidates)
                        break;
                    if (string.IsNullOrWhiteSpace(result.Id))
                        continue;
                    // The per-release try means one failed download or malformed document skips
                    // only that release, and the failure is logged with its id.
                    try
                    {
                        string? data = await DiscogsWebRequest.DownloadDoc(result.Id, null);
                        if (string.IsNullOrEmpty(data))
                            continue;
                        AlbumDetailsResponse? response = JsonSerializer.Deserialize<AlbumDetailsResponse>(data, JsonSerializerOptions);
                        // A null response passes null images to GetImageResult; its out value is
                        // discarded.
                        foreach (IntermediaImageMatchInfoClass imageInfo in DiscogsHelper.GetImageResult(response?.images, result.Id, out _))
                        {
                            if (candidates.Count >= MaxCandidates)
                                break;
                            // Images without a full-size URL are skipped. Width and height are
                            // copied as given, and Source is always "Discogs".
                            if (string.IsNullOrWhiteSpace(imageInfo.FullSizeURL))
                                continue;
                            candidates.Add(new AlbumPictureCandidate
                            {
                                ImageUrl = imageInfo.FullSizeURL,
                                Width = imageInfo.Width,
                                Height = imageInfo.Height,
                                Source = "Discogs",
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        this.log.Warning($"AlbumPictureService.SearchDiscogsCandidates: failed to inspect release '{result.Id}' for albumId={albumId}: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                // This catch covers the album lookup and the search call. Candidates gathered
                // before a failure are still returned.
                this.log.Warning($"AlbumPictureService.SearchDiscogsCandidates failed for albumId={albumId}: {e.Message}");
            }
            return candidates;
        }

        /// <summary>
        /// new Uri throws for a URL that is not absolute. The extension comes from the path without
        /// the query, so ".../a.png?x=1" gives ".png", and a path with no extension falls back to
        /// ".jpg".
        /// </summary>
        public async Task SetPictureFromUrl(int albumId, string imageUrl)
        {
            string uniqueFilename = Guid.NewGuid().ToString();
            string extension = Path.GetExtension(new Uri(imageUrl).AbsolutePath);
            if (string.IsNullOrEmpty(extension))
                extension = ".jpg";
            // The GUID name keeps concurrent downloads from sharing a temp file.
            string tempFile = Path.Combine(Path.GetTempPath(), uniqueFilename + extension);
            try
            {
                // Both the returned flag and the file's existence must hold before the bytes are
                // read.
                bool checkDownload = await DiscogsWebRequest.DownloadPicture(imageUrl, tempFile, null);
                if (!checkDownload || !File.Exists(tempFile))
                    throw new InvalidOperationException($"Failed to download image from '{imageUrl}'.");
                byte[] imageBytes = await File.ReadAllBytesAsync(tempFile);
                await SetPictureFromBytes(albumId, imageBytes, extension);
            }
            finally
            {
                // Runs on every path, including a failed decode or write, so the temp file does
                // not outlive the call.
                TryDeleteFile(tempFile);
            }
        }

        public async Task SetPictureFromBytes(int albumId, byte[] imageBytes, string extension)
        {
            // Null or zero-length input is rejected before any decoding or file deletion.
            if (imageBytes == null || imageBytes.Length == 0)
                throw new InvalidOperationException("No image data provided.");

            // Validate that the bytes actually represent an image we can decode. Anything
            // that isn't (e.g. a random binary blob, HTML, a video) is rejected so we don't
            // overwrite the user's cover with an unusable file.
            await using (MemoryStream validationStream = new(imageBytes))
            {
                using SixLabors.ImageSharp.Image validationImage = await SixLabors.ImageSharp.Image.LoadAsync(validationStream);
            }

            // Normalizes to a leading dot: "png" becomes ".png", and a blank value becomes ".jpg".
            string ext = string.IsNullOrWhiteSpace(extension) ? ".jpg" : extension;
            if (!ext.StartsWith('.'))
                ext = "." + ext;

            string destinationFolder = this.imagePathHelper.GetImageBasePath(ImageType.Album);
            Directory.CreateDirectory(destinationFolder);

            // Old files are removed before the write. Deleting afterwards would also match and
            // remove the new "{albumId}.ext" file. Deleting first also keeps a switch from .png to
            // .jpg from leaving a stale "12.png".
            DeleteExistingSourceFiles(destinationFolder, albumId);
            // Removes resized copies made from the previous image.
            DeleteCachedResizedImages(destinationFolder, albumId);

            string normalizedExt = ext.TrimStart('.');
            // For example, album 12 with ".png" becomes "12.png" in the album image folder.
            string destinationFile = Path.Combine(destinationFolder, $"{albumId}.{normalizedExt}");
            await File.WriteAllBytesAsync(destinationFile, imageBytes);

            // The path is recorded and the cache invalidated only after the write has completed.
            this.imageDataAccess.SetAlbumImagePath(albumId, destinationFile);
            this.albumService.InvalidateCache(albumId);
        }

        /// <summary>
        /// Runs synchronously and creates no folder; both helpers return early when the folder is
        /// absent.
        /// </summary>
        public Task ClearPicture(int albumId)
        {
            string destinationFolder = this.imagePathHelper.GetImageBasePath(ImageType.Album);
            DeleteExistingSourceFiles(destinationFolder, albumId);
            DeleteCachedResizedImages(destinationFolder, albumId);
            this.imageDataAccess.SetAlbumImagePath(albumId, null);
            this.albumService.InvalidateCache(albumId);
            return Task.CompletedTask;
        }

        private void DeleteExistingSourceFiles(string destinationFolder, int albumId)
        {
            if (!Directory.Exists(destinationFolder))
                return;
            // Because the dot follows the id directly, "12.*" matches "12.png" but not "123.png".
            foreach (string file in Directory.EnumerateFiles(destinationFolder, $"{albumId}.*"))
                TryDeleteFile(file);
        }

        private void DeleteCachedResizedImages(string destinationFolder, int albumId)
        {
            if (!Directory.Exists(destinationFolder))
                return;
            // "12_*.jpg" likewise leaves files belonging to album 123 untouched.
            foreach (string file in Directory.EnumerateFiles(destinationFolder, $"{albumId}_*.jpg"))
                TryDeleteFile(file);
        }

        /// <summary>
        /// Only IOException is caught and logged; other exceptions from File.Delete reach the
        /// caller.
        /// </summary>
        private void TryDeleteFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (IOException e)
            {
                this.log.Warning($"Could not delete album picture file '{file}': {e.Message}");
            }
        }
    }
}
