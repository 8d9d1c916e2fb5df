using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.Converters;

/// <summary>
/// Resolves a filename into an <see cref="ImageSource"/> for display.
///
/// It is non-blocking on the UI thread:
///   * Cache HIT  → returns the cached bitmap synchronously.
///   * Cache MISS → returns the shared default image immediately, then decodes on a thread-pool thread,
///                  freezes the result, and adds it to the cache.
/// </summary>
static class AlbumImageDecoder
{
    /// <summary>
    /// Resolves <paramref name="filename"/> for display. Cache hit returns immediately; cache miss returns the
    /// shared default image and decodes in the background. Once decoded, the resized bitmap is added to the
    /// cache and <see cref="HeliumAlbum.AlbumImage"/> is re-assigned so the binding refreshes to the real cover.
    /// </summary>
    internal static ImageSource Decode(string? filename, HeliumAlbum? album)
    {
        var extLog = HeliumGlobal.Instance.ExtendedLogging;
        if (string.IsNullOrWhiteSpace(filename))
        {
            if (extLog)
                GeneralAppHelpers.LogIfActive("[AlbumImageDecoder] Decode: path is null/empty, returning placeholder (album=" + (album?.AlbumName ?? "n/a") + ")");
            // An empty name is never cached or marked pending, so every call lands here and no
            // decode starts.
            return DefaultImageProvider.GetDefaultImage(ImageCacheType.Album);
        }

        // Fast path for known "no cover" placeholders — skip the cache dictionary AND the disk read.
        var placeholder = DefaultImageProvider.TryGetCachedFallback(filename);
        if (placeholder is not null)
        {
            if (extLog)
                GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] Decode: known placeholder path '{filename}'");
            return placeholder;
        }

        // Cache hit -> return the decoded bitmap synchronously.
        var (exists, cachedImage) = HeliumAlbumPictureCache.TryGetValue(filename);
        if (exists)
        {
            if (extLog)
                GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] Decode: cache hit for '{filename}', hasImage={cachedImage is not null}");
            // A cached null means an earlier decode failed or found no file; the placeholder is
            // served without retrying.
            return cachedImage ?? DefaultImageProvider.GetDefaultImage(ImageCacheType.Album);
        }

        // Cache miss -> start one background decode per filename (TryMarkPending dedupes concurrent requests for the same path). Returns the default placeholder; the album's image is re-assigned when the real cover lands in the cache.
        if (HeliumAlbumPictureCache.TryMarkPending(filename))
        {
            if (extLog)
                GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] Decode: cache miss, starting background decode for '{filename}' (hasAlbumRef={album is not null})");
            // Read here on the calling thread, before the thread-pool hop, so the worker does not
            // touch the UI style values.
            var decodeWidth = (int)StyleHelper.ThumbnailWidth;
            Action? onComplete = album is null
                ? null
                : () =>
                {
                    Application.Current?.Dispatcher.BeginInvoke(() =>
                    {
                        // Self-assignment with the same value still lets the AlbumImage setter
                        // raise its change notice, so the binding re-runs Decode and now hits the
                        // cache. This runs through the dispatcher because the background decode
                        // finishes off the UI thread.
                        album.AlbumImage = album.AlbumImage;
                    });
                };
            // Off-load the entire decode (file read + decode + resize + freeze) to a thread-pool thread so the UI
            // thread never blocks on disk I/O or image decoding.
            System.Threading.Tasks.Task.Run(() => DecodeCore(filename, decodeWidth, onComplete));
        }
        else if (extLog)
        {
            // Another caller already owns the decode; this album gets no callback of its own, so
            // it refreshes only if something else triggers a rebind.
            GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] Decode: decode already in flight for '{filename}'");
        }

        // Returned on both the start and in-flight paths; the real cover only appears through the
        // later refresh.
        return DefaultImageProvider.GetDefaultImage(ImageCacheType.Album);
    }

    /// <summary>
    /// Decodes a cover on the calling thread, publishes it via <see cref="HeliumAlbumPictureCache"/> and then invokes <paramref name="onComplete"/>.
    /// </summary>
    internal static void DecodeAndNotify(string filename, int decodeWidth, Action onComplete)
        => DecodeCore(filename, decodeWidth, onComplete);

    /// <summary>
    /// Kicks off a background decode for every cover in the provided set that isn't already cached and isn't a placeholder.
    /// Duplicate paths collapse to one decode thanks to TryMarkPending.
    /// </summary>
    /// <param name="filenames">Album-cover paths to prewarm.</param>
    internal static void Preload(IEnumerable<string> filenames, Action<string> onDecoded)
    {
        // TryMarkPending is called last, after Distinct, so each path is marked at most once and
        // only if it passed the cache and placeholder checks. ToList forces the marking to happen
        // now, on this thread, and not lazily inside the task.
        var pending = filenames
            .Where(f => !string.IsNullOrWhiteSpace(f) && DefaultImageProvider.TryGetCachedFallback(f) is null && !HeliumAlbumPictureCache.TryGetValue(f).Item1)
            .Distinct()
            .Where(HeliumAlbumPictureCache.TryMarkPending)
            .ToList();

        if (pending.Count == 0)
            return;

        var decodeWidth = (int)StyleHelper.ThumbnailWidth;
        Task.Run(() =>
        {
            // The covers are decoded one after another on a single worker, not one task per file,
            // which keeps a large preload from flooding the thread pool.
            foreach (var filename in pending)
            {
                DecodeCore(filename, decodeWidth, () =>
                {
                    // The decode has already cached the cover; notify the caller on the UI thread.
                    Application.Current?.Dispatcher.BeginInvoke(() => onDecoded(filename));
                });
            }
        });
    }

    /// <summary>
    /// The actual disk read + decode + freeze + cache work, isolated so the caller chooses the threading model and onComplete semantics (null when nothing is listening).
    /// All steps are wrapped in a single try/finally so onComplete always fires.
    /// </summary>
    private static void DecodeCore(string filename, int decodeWidth, Action? onComplete)
    {
        var extLog = HeliumGlobal.Instance.ExtendedLogging;
        try
        {
            if (!File.Exists(filename))
            {
                if (extLog)
                    GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] DecodeCore: file not found '{filename}'");
                // Recording a blank entry settles the pending state so later lookups hit the cache
                // and stop retrying a missing file.
                HeliumAlbumPictureCache.SetBlank(filename);
                return;
            }

            // The whole file is read into memory and the file is not kept open; with OnLoad the
            // decoder copies the pixels, so the stream can be disposed at the end of scope.
            var bytes = File.ReadAllBytes(filename);
            if (extLog)
                GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] DecodeCore: read {bytes.Length} bytes from '{filename}'");

            using var memoryStream = new MemoryStream(bytes);

            var decoded = BitmapDecoder.Create(
                memoryStream,
                BitmapCreateOptions.IgnoreColorProfile,
                BitmapCacheOption.OnLoad).Frames[0];

            // The image is only shrunk, never enlarged, and the same factor on both axes keeps the
            // aspect ratio. For example, 1200 px wide with decodeWidth 300 gives a scale of 0.25,
            // so 1200x900 becomes 300x225. A decodeWidth of 0 or less keeps the full size.
            BitmapSource resized = (decodeWidth > 0 && decoded.PixelWidth > decodeWidth)
                ? new TransformedBitmap(
                    decoded,
                    new System.Windows.Media.ScaleTransform(
                        (double)decodeWidth / decoded.PixelWidth,
                        (double)decodeWidth / decoded.PixelWidth))
                : (BitmapSource)decoded;

            // Freezing is required because the bitmap was built on a worker thread and the UI
            // thread can only use it if it is frozen.
            resized.Freeze();

            // Publish the frozen ImageSource so cache hits return it directly.
            HeliumAlbumPictureCache.Add(filename, resized);

            if (extLog)
                GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] DecodeCore: decoded OK '{filename}' ({decoded.PixelWidth}x{decoded.PixelHeight}, decodeWidth={decodeWidth})");
        }
        catch (Exception ex)
        {
            if (extLog)
                GeneralAppHelpers.LogIfActive($"[AlbumImageDecoder] DecodeCore: FAILED for '{filename}': {ex.GetType().Name}: {ex.Message}");
            // Any decode failure also caches a blank, so a corrupt file is tried only once.
            HeliumAlbumPictureCache.SetBlank(filename);
        }
        finally
        {
            // This runs on every path, including the early missing-file return, so listeners get
            // notified even when there is no cover.
            onComplete?.Invoke();
        }
    }
}
