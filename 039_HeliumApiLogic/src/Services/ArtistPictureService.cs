/*
 * Saves, clears and fetches artist pictures, stored as files named by artist id in the artist
 * image folder. SetPicture checks the base64 upload and the resulting file name first. It then
 * removes the artist's earlier picture and resized copies, writes the new file, records its path
 * and notifies listeners. ClearPicture runs the same removal and stores a null path.
 * DownloadFromDiscogs only turns a Discogs image into a base64 result and deletes the downloaded
 * file, leaving the stored picture unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Helium.Downloading.Discogs;
using SixLabors.ImageSharp;

namespace Helium.Api.Logic.Services;

/// <summary>
/// Manages manual upload / clear / download of artist pictures.
/// </summary>
public class ArtistPictureService : IArtistPictureService
{
    private readonly IArtistDataAccess artistDataAccess;
    private readonly IImageDataAccess imageDataAccess;
    private readonly IImagePathHelper imagePathHelper;
    private readonly IArtistInfoNotifier artistInfoNotifier;
    private readonly IImLog log;

    /// <summary>Initializes a new instance of the <see cref="ArtistPictureService"/> class.</summary>
    public ArtistPictureService(
        IArtistDataAccess artistDataAccess,
        IImageDataAccess imageDataAccess,
        IImagePathHelper imagePathHelper,
        IArtistInfoNotifier artistInfoNotifier,
        IImLog log)
    {
        this.artistDataAccess = artistDataAccess;
        this.imageDataAccess = imageDataAccess;
        this.imagePathHelper = imagePathHelper;
        this.artistInfoNotifier = artistInfoNotifier;
        this.log = log;
    }

    /// <inheritdoc />
    public async Task SetPicture(int artistId, ArtistPictureUploadRequest request)
    {
        // Invalid base64 throws FormatException here, before any file is touched.
        byte[] imageBytes = Convert.FromBase64String(request.Base64Image);

        // The image is loaded only as a check and disposed at once; the original bytes are what
        // get written.
        await using (var stream = new MemoryStream(imageBytes))
        using (SixLabors.ImageSharp.Image image = await SixLabors.ImageSharp.Image.LoadAsync(stream))
        {
            // Loading validates that the bytes are a real image; corrupt uploads throw here.
        }

        // Leading dots are trimmed, so ".png" and "png" both give 42.png. An extension of "../x"
        // becomes 42./x, which contains a separator and is rejected before any existing file is
        // deleted.
        var extension = request.FileExtension.TrimStart('.');
        var fileName = $"{artistId}.{extension}";
        if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
            || fileName.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0
            || !string.Equals(Path.GetFileName(fileName), fileName, StringComparison.Ordinal))
        {
            throw new ArgumentException("The file extension is not valid.", nameof(request));
        }

        var destinationToSave = imagePathHelper.GetImageBasePath(ImageType.Artist);
        Directory.CreateDirectory(destinationToSave);

        // Old files go first because a different extension would otherwise leave 42.jpg beside the
        // new 42.png; the pattern needs the dot, so 420.jpg is not matched.
        DeleteExistingSourceFiles(destinationToSave, artistId);
        DeleteCachedResizedImages(destinationToSave, artistId);

        var destinationFile = Path.Combine(destinationToSave, fileName);
        await File.WriteAllBytesAsync(destinationFile, imageBytes);

        imageDataAccess.SetArtistImagePath(artistId, destinationFile);
        await artistInfoNotifier.NotifyArtistInfoUpdatedAsync(artistId);
    }

    /// <inheritdoc />
    public async Task ClearPicture(int artistId)
    {
        // No folder is created here; if it is missing, both helpers return at once and only the
        // stored path is cleared.
        var destinationFolder = imagePathHelper.GetImageBasePath(ImageType.Artist);
        DeleteExistingSourceFiles(destinationFolder, artistId);
        DeleteCachedResizedImages(destinationFolder, artistId);

        imageDataAccess.SetArtistImagePath(artistId, null);
        await artistInfoNotifier.NotifyArtistInfoUpdatedAsync(artistId);
    }

    /// <inheritdoc />
    public async Task<ArtistPictureDownloadResult> DownloadFromDiscogs(int artistId)
    {
        var notFound = new ArtistPictureDownloadResult { Found = false };
        try
        {
            var artists = await artistDataAccess.GetByIdList(new[] { artistId });
            var artist = artists.FirstOrDefault();
            if (artist is null || string.IsNullOrWhiteSpace(artist.Name))
            {
                return notFound;
            }

            var downloader = new DiscogsArtistService(log);
            var result = await downloader.GetArtist(artist.Name, 0);
            if (result is null || string.IsNullOrEmpty(result.ImageName) || !File.Exists(result.ImageName))
            {
                return notFound;
            }

            try
            {
                // The finally deletes the downloaded file whether the read succeeds or throws; the
                // extension is returned without its dot, such as jpg.
                var bytes = await File.ReadAllBytesAsync(result.ImageName);
                return new ArtistPictureDownloadResult
                {
                    Found = true,
                    Base64Image = Convert.ToBase64String(bytes),
                    FileExtension = Path.GetExtension(result.ImageName).TrimStart('.')
                };
            }
            finally
            {
                TryDeleteFile(result.ImageName);
            }
        }
        catch (Exception ex)
        {
            log.Warning($"ArtistPictureService.DownloadFromDiscogs failed for artistId={artistId}: {ex.Message}");
            return notFound;
        }
    }

    private void DeleteExistingSourceFiles(string destinationFolder, int artistId)
    {
        if (!Directory.Exists(destinationFolder))
        {
            return;
        }

        foreach (var file in Directory.EnumerateFiles(destinationFolder, $"{artistId}.*"))
        {
            TryDeleteFile(file);
        }
    }

    /// <summary>
    /// Resized copies named like 42_*.jpg are removed so none made from the old picture remain.
    /// </summary>
    private void DeleteCachedResizedImages(string destinationFolder, int artistId)
    {
        if (!Directory.Exists(destinationFolder))
        {
            return;
        }

        foreach (var file in Directory.EnumerateFiles(destinationFolder, $"{artistId}_*.jpg"))
        {
            TryDeleteFile(file);
        }
    }

    /// <summary>
    /// Only IOException is logged and swallowed; other exceptions, such as
    /// UnauthorizedAccessException, reach the caller.
    /// </summary>
    private void TryDeleteFile(string file)
    {
        try
        {
            File.Delete(file);
        }
        catch (IOException ex)
        {
            log.Warning($"Could not delete artist picture file '{file}': {ex.Message}");
        }
    }
}
