/*
 * Writes tag changes from an update request into an audio file on disk and reports success as a
 * bool instead of throwing. TryWriteTags returns early for no-op requests, missing files and WMA
 * files on non-Windows hosts, then calls WriteTags, retrying only on I/O errors. WriteTags loads
 * the file, applies the request, saves the tag caches to temp files under one GUID-based name, and
 * has a freshly loaded instance write them back, removing the temp files afterwards.
 */
using System;
using ZalreLia.Abstractions.Factories;
using Helium.Api.Logic.Extensions;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Services;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Logic.Services;

public class TagFileWriteService : ITagFileWriteService
{
    private readonly IIMAudioFileFactory _audioFileFactory;
    private readonly IFileSystem _fileSystem;
    private readonly IImLog _logger;
    /// <summary>
    /// Total tries, the first included, for a tag write that fails with IOException.
    /// </summary>
    private const int MaxAttempts = 3;

    public TagFileWriteService(IIMAudioFileFactory audioFileFactory, IFileSystem fileSystem, IImLog logger)
    {
        _audioFileFactory = audioFileFactory;
        _fileSystem = fileSystem;
        _logger = logger;
    }

    public bool TryWriteTags(string fullFilePath, UpdateTrackTagsRequest request)
    {
        if (!request.HasAnyTagField())
        {
            // Nothing to change counts as success, so the file is not touched at all.
            return true;
        }

        if (!_fileSystem.FileExists(fullFilePath))
        {
            _logger.Warning($"TagFileWriteService: file not found, cannot write tags: {fullFilePath}");
            return false;
        }

        if (string.Equals(_fileSystem.GetExtension(fullFilePath), ".wma", StringComparison.OrdinalIgnoreCase)
            && !OperatingSystem.IsWindows())
        {
            // WMA tags are only written on Windows hosts.
            _logger.Info($"TagFileWriteService: skipping WMA tag write on non-Windows host, deferring to Helium.app: {fullFilePath}");
            return false;
        }

        // Waits 200 ms after the first failure and 400 ms after the second; a third IOException
        // ends the loop and returns false.
        for (var attempt = 1; attempt <= MaxAttempts; attempt++)
        {
            try
            {
                WriteTags(fullFilePath, request);
                return true;
            }
            catch (System.IO.IOException ioException)
            {
                _logger.Warning($"TagFileWriteService: I/O error writing tags (attempt {attempt}/{MaxAttempts}) for {fullFilePath}: {ioException.Message}");
                if (attempt < MaxAttempts)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(200 * attempt));
                }
            }
            catch (Exception exception)
            {
                // Any non-I/O exception is logged and not retried.
                _logger.Error($"TagFileWriteService: unexpected error writing tags for {fullFilePath}", exception);
                return false;
            }
        }

        return false;
    }

    private void WriteTags(string fullFilePath, UpdateTrackTagsRequest request)
    {
        var audioFile = (ZalreLia.IMAudioFile)_audioFileFactory.Load(fullFilePath);

        // Copy an existing foreign tag (for example ID3V1 or Lyrics3) into ID3V2 first,
        // so fields that are not being edited are kept.
        audioFile.CopyActiveTagTypeToId3V2();

        audioFile.MapFromUpdateTagsRequest(request);

        var tempPath = System.IO.Path.GetTempPath();
        // A new GUID per call gives the .id32, .id31 and .l32 temp files of one write a shared
        // base name that differs from other calls.
        var basePath = Guid.NewGuid().ToString();
        var id32Path = System.IO.Path.Combine(tempPath, basePath + ".id32");
        // These stay empty when the matching tag is absent, are passed empty to WriteTagsToFile,
        // and are then skipped by the cleanup.
        var id31Path = string.Empty;
        var l32Path = string.Empty;

        try
        {
            audioFile.SaveId3V2CacheAsFile(id32Path, deleteExisting: true);

            // The ID3v1 cache is saved only for MPEG files that already carry an ID3v1 tag.
            if (audioFile.ActiveFileType == ZalreLia.Abstractions.Types.AudioFileTypes.MPEG && audioFile.Id3V1Tag.Exists)
            {
                id31Path = System.IO.Path.Combine(tempPath, basePath + ".id31");
                audioFile.SaveId3V1CacheAsFile(id31Path, deleteExisting: true);
            }

            if (audioFile.Lyrics3Tag.Exists)
            {
                l32Path = System.IO.Path.Combine(tempPath, basePath + ".l32");
                audioFile.SaveLyrics3V2CacheAsFile(l32Path);
            }

            // The write is done by a newly loaded instance that reads tag data from the temp
            // files, not from the edited instance above.
            var freshAudioFile = (ZalreLia.IMAudioFile)_audioFileFactory.Load(fullFilePath);
            freshAudioFile.WriteTagsToFile(
                fullFilePath,
                id32Path,
                id31Path,
                l32Path,
                displayError: false
            );
        }
        finally
        {
            // Runs even when saving or writing throws, so temp files are removed before
            // TryWriteTags retries.
            if (System.IO.File.Exists(id32Path))
            {
                System.IO.File.Delete(id32Path);
            }
            if (!string.IsNullOrEmpty(id31Path) && System.IO.File.Exists(id31Path))
            {
                System.IO.File.Delete(id31Path);
            }
            if (!string.IsNullOrEmpty(l32Path) && System.IO.File.Exists(l32Path))
            {
                System.IO.File.Delete(l32Path);
            }
        }
    }
}
