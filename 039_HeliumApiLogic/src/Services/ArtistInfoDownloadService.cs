/*
 * Fetches an artist's Discogs data by name and writes back whatever parts come back non-empty: the
 * biography, a country taken from that biography, a copied image file, relation lists and a group
 * flag. DownloadIfNeededAsync reads the stored HasBiography flag unless forced, loads the artist,
 * queries DiscogsArtistService and applies each part. It notifies listeners only when at least one
 * write happened. PreviewAsync runs the same lookup but writes nothing and returns the findings.
 * Both methods catch every exception, log it as a warning and return normally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using BrateRix.Abstractions.Entities;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Helium.App.Classes;
using Helium.Core.Utils;
using Helium.Downloading.Discogs;

namespace Helium.Api.Logic.Services;

/// <summary>
/// Service that downloads and persists artist info (biography, image).
/// Skips the Discogs API call entirely when HasBiography is already true, unless forced.
/// </summary>
public class ArtistInfoDownloadService : IArtistInfoDownloadService
{
    private readonly IArtistDataAccess artistDataAccess;
    private readonly IImageDataAccess imageDataAccess;
    private readonly IImagePathHelper imagePathHelper;
    private readonly IArtistInfoNotifier artistInfoNotifier;
    private readonly IImLog log;

    /// <summary>
    /// Initializes a new instance of the <see cref="ArtistInfoDownloadService"/> class.
    /// </summary>
    public ArtistInfoDownloadService(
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
    public async Task DownloadIfNeededAsync(int artistId, bool force = false)
    {
        log.Info($"ArtistInfoDownloadService.DownloadIfNeededAsync called for artistId={artistId}, force={force}.");
        try
        {
            if (!force)
            {
                var hasBiography = artistDataAccess.GetHasBiography(artistId);
                // Only a stored true ends the call here; any other value falls through to a
                // download, and with force set the flag is not read at all.
                if (hasBiography == true)
                {
                    log.Info($"ArtistInfoDownloadService.DownloadIfNeededAsync skipped for artistId={artistId}: HasBiography is already true.");
                    return;
                }
            }

            var artists = await artistDataAccess.GetByIdList(new[] { artistId });
            var artist = artists.FirstOrDefault();
            // The name is the only search key passed to Discogs, so a missing artist or a blank
            // name ends the call.
            if (artist is null || string.IsNullOrWhiteSpace(artist.Name))
            {
                log.Info($"ArtistInfoDownloadService.DownloadIfNeededAsync skipped for artistId={artistId}: artist not found or has no name.");
                return;
            }

            var downloader = new DiscogsArtistService(log);
            PluginArtist? result = await downloader.GetArtist(artist.Name, 0);
            if (result is null)
            {
                log.Info($"ArtistInfoDownloadService.DownloadIfNeededAsync skipped for artistId={artistId} ('{artist.Name}'): Discogs returned no result.");
                return;
            }

            bool updated = false;

            // A blank biography is ignored, so an existing stored biography is not replaced. The
            // country step sits inside this branch because the biography is its only source.
            if (!string.IsNullOrWhiteSpace(result.Biography))
            {
                artistDataAccess.SetBiography(artistId, result.Biography);
                updated = true;

                // An existing country is kept; if the extractor returns null or empty, nothing is
                // written.
                if (string.IsNullOrEmpty(artist.Country))
                {
                    var country = CountryExtractor.ExtractFirstCountry(result.Biography);
                    if (!string.IsNullOrEmpty(country))
                    {
                        artistDataAccess.SetCountry(artistId, country);
                    }
                }
            }

            // ImageName is used as a local file path, and the image step runs only when that file
            // exists.
            if (!string.IsNullOrEmpty(result.ImageName) && File.Exists(result.ImageName))
            {
                var destinationFolder = imagePathHelper.GetImageBasePath(ImageType.Artist);
                Directory.CreateDirectory(destinationFolder);

                // Source file pattern: {entityId}{extension}
                var destinationFile = Path.Combine(destinationFolder, $"{artistId}{Path.GetExtension(result.ImageName)}");
                // For artistId 42 and an ImageName ending in .png, the copy goes to 42.png in the
                // artist folder and overwrites any earlier file of that name; the path is stored
                // only after the copy succeeds.
                await CopyImageWithRetryAsync(result.ImageName, destinationFile);
                imageDataAccess.SetArtistImagePath(artistId, destinationFile);
                updated = true;
            }

            // Each list with entries is joined with newlines, and an empty or missing one is
            // passed as null. For GroupMembers [A, B] and no Akas, the call gets "A\nB" and null.
            if (result.GroupMembers?.Count > 0
                || result.MemberOf?.Count > 0
                || result.Akas?.Count > 0
                || result.SimilarArtists?.Count > 0)
            {
                artistDataAccess.AddDiscogsRelations(
                    artistId,
                    result.GroupMembers?.Count > 0 ? string.Join('\n', result.GroupMembers) : null,
                    result.MemberOf?.Count > 0 ? string.Join('\n', result.MemberOf) : null,
                    result.Akas?.Count > 0 ? string.Join('\n', result.Akas) : null,
                    result.SimilarArtists?.Count > 0 ? string.Join('\n', result.SimilarArtists) : null);
                updated = true;
            }

            // More than one group member indicates the name is actually a group,
            // not a solo artist, so flag it accordingly.
            if ((result.GroupMembers?.Count ?? 0) > 1)
            {
                // A single member or none leaves IsArtist untouched rather than setting it to
                // true.
                artistDataAccess.SetIsArtist(artistId, false);
                updated = true;
            }

            if (updated)
            {
                await artistInfoNotifier.NotifyArtistInfoUpdatedAsync(artistId);
            }
            log.Info($"ArtistInfoDownloadService.DownloadIfNeededAsync completed for artistId={artistId}: updated={updated}.");
        }
        catch (Exception ex)
        {
            // A final failed image copy also ends here; earlier writes such as the biography stay
            // stored and no notification is sent.
            log.Warning($"ArtistInfoDownloadService.DownloadIfNeededAsync failed for artistId={artistId}: {ex.Message}");
        }
    }

    /// <inheritdoc />
    public async Task<ArtistInfoDownloadPreviewResult> PreviewAsync(int artistId)
    {
        // The same not-found result covers a missing artist, a blank name, an empty Discogs answer
        // and any exception.
        var notFound = new ArtistInfoDownloadPreviewResult { Found = false };
        try
        {
            // Unlike DownloadIfNeededAsync, the preview ignores HasBiography and always queries
            // Discogs.
            var artists = await artistDataAccess.GetByIdList(new[] { artistId });
            var artist = artists.FirstOrDefault();
            if (artist is null || string.IsNullOrWhiteSpace(artist.Name))
            {
                return notFound;
            }

            var downloader = new DiscogsArtistService(log);
            PluginArtist? result = await downloader.GetArtist(artist.Name, 0);
            if (result is null)
            {
                return notFound;
            }

            string? country = null;
            if (!string.IsNullOrWhiteSpace(result.Biography) && string.IsNullOrEmpty(artist.Country))
            {
                country = CountryExtractor.ExtractFirstCountry(result.Biography);
            }

            // Null lists become empty lists, and no image is part of the preview.
            return new ArtistInfoDownloadPreviewResult
            {
                Found = true,
                Biography = result.Biography,
                Country = country,
                GroupMembers = result.GroupMembers ?? new List<string>(),
                MemberOf = result.MemberOf ?? new List<string>(),
                Akas = result.Akas ?? new List<string>(),
                SimilarArtists = result.SimilarArtists ?? new List<string>()
            };
        }
        catch (Exception ex)
        {
            log.Warning($"ArtistInfoDownloadService.PreviewAsync failed for artistId={artistId}: {ex.Message}");
            return notFound;
        }
    }

    /// <summary>
    /// Retries only on IOException, waiting 200 ms times the attempt number. With three attempts:
    /// 200 ms after the first failure, 400 ms after the second, and on the third the filter fails,
    /// so the exception propagates.
    /// </summary>
    private static async Task CopyImageWithRetryAsync(string sourceFile, string destinationFile, int maxAttempts = 3)
    {
        int attempt = 1;
        while (attempt <= maxAttempts)
        {
            try
            {
                File.Copy(sourceFile, destinationFile, overwrite: true);
                break;
            }
            catch (IOException) when (attempt < maxAttempts)
            {
                await Task.Delay(200 * attempt);
            }

            attempt++;
        }
    }
}
