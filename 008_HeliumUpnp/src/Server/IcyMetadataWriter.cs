/*
 * Interleaves ICY metadata blocks into an outgoing audio stream. SetNowPlaying stores a
 * StreamTitle/StreamUrl payload under a lock and marks it unsent, and BeginStream resets the byte
 * counter for a new stream. WriteAudioAsync copies the audio and writes one block after every 8192
 * audio bytes. A block carries the payload once per change; every other block is a single zero
 * count byte.
 */
using System;
using System.Buffers;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Helium.Upnp.Server
{
    internal sealed class IcyMetadataWriter
    {
        internal const int MetaInt = 8192;
        private const int MaxBlockChunks = 255;
        private const int ChunkSize = 16;

        /// <summary>
        /// A lone zero count byte, written whenever there is nothing new to announce; it is shared,
        /// so it must not be modified.
        /// </summary>
        private static readonly byte[] EmptyBlock = new byte[1];

        private readonly object _gate = new();
        private string _nowPlaying = string.Empty;
        private string _pendingBlockSource = string.Empty;
        private bool _hasUnsentChange;
        /// <summary>
        /// Audio bytes written since the last block, from 0 up to MetaInt; it carries over between
        /// WriteAudioAsync calls, so blocks stay exactly MetaInt bytes apart.
        /// </summary>
        private int _bytesSinceBlock;

        internal void SetNowPlaying(string title, string artist, string artUrl)
        {
            var composed = Compose(title, artist);
            lock (_gate)
            {
                var payload = BuildPayload(composed, artUrl);
                if (payload == _pendingBlockSource && _nowPlaying == composed)
                    return;

                _nowPlaying = composed;
                _pendingBlockSource = payload;
                _hasUnsentChange = true;
            }
        }

        internal void BeginStream()
        {
            lock (_gate)
            {
                _bytesSinceBlock = 0;
                // Re-announce the current payload at the start of each stream.
                _hasUnsentChange = _pendingBlockSource.Length > 0;
            }
        }

        internal async Task WriteAudioAsync(Stream destination, ReadOnlySequence<byte> audio, System.Threading.CancellationToken ct)
        {
            foreach (var segment in audio)
            {
                var remaining = segment;
                while (!remaining.IsEmpty)
                {
                    // Writes only up to the next block boundary. For example, with 8000 bytes
                    // already sent and a 500-byte segment, 192 bytes go out, then a block, and the
                    // remaining 308 bytes start the next interval.
                    var room = MetaInt - _bytesSinceBlock;
                    var take = Math.Min(room, remaining.Length);
                    await destination.WriteAsync(remaining.Slice(0, take), ct).ConfigureAwait(false);
                    remaining = remaining.Slice(take);
                    _bytesSinceBlock += take;

                    if (_bytesSinceBlock >= MetaInt)
                    {
                        await destination.WriteAsync(NextBlock(), ct).ConfigureAwait(false);
                        _bytesSinceBlock = 0;
                    }
                }
            }
        }

        private byte[] NextBlock()
        {
            string source;
            lock (_gate)
            {
                // Clearing the flag inside the lock means each change goes out in exactly one
                // block; later blocks stay empty until SetNowPlaying or BeginStream sets the flag
                // again.
                if (!_hasUnsentChange)
                    return EmptyBlock;
                _hasUnsentChange = false;
                source = _pendingBlockSource;
            }

            return BuildMetadataBlock(source);
        }

        internal static string Compose(string title, string artist)
        {
            // Artist and title are trimmed and joined as "artist - title"; when either is empty
            // only the other is returned, so (" Song ", "") gives "Song".
            var t = (title ?? string.Empty).Trim();
            var a = (artist ?? string.Empty).Trim();
            if (a.Length == 0)
                return t;
            if (t.Length == 0)
                return a;
            return a + " - " + t;
        }

        // Single quotes break the grammar, so they are stripped.
        internal static string BuildPayload(string streamTitle, string? streamUrl)
        {
            var title = (streamTitle ?? string.Empty).Replace("'", string.Empty);
            var payload = "StreamTitle='" + title + "';";
            if (!string.IsNullOrEmpty(streamUrl))
                payload += "StreamUrl='" + streamUrl!.Replace("'", string.Empty) + "';";
            return payload;
        }

        // Block = 1 count byte + chunks * 16; oversized payloads are truncated keeping the "';" close.
        internal static byte[] BuildMetadataBlock(string payload)
        {
            var bytes = Encoding.UTF8.GetBytes(payload);
            if (bytes.Length == 0)
                return EmptyBlock;

            // Rounds the byte count up to whole 16-byte chunks, padded with zeros. A 16-byte
            // payload gives 1 chunk and a 17-byte one gives 2. The block is 1 + chunks * 16 bytes,
            // at most 4081.
            var chunks = (bytes.Length + ChunkSize - 1) / ChunkSize;
            if (chunks > MaxBlockChunks)
            {
                chunks = MaxBlockChunks;
                bytes = TruncateToValidPayload(bytes, chunks * ChunkSize);
            }

            var block = new byte[1 + chunks * ChunkSize];
            block[0] = (byte)chunks;
            bytes.CopyTo(block, 1);
            return block;
        }

        private static byte[] TruncateToValidPayload(byte[] bytes, int maxLength)
        {
            // The "';" tail must survive the truncation.
            var contentBudget = Math.Max(0, maxLength - "';".Length);
            // Drops one byte of the original prefix per step and re-encodes the prefix with the
            // closing "';" appended, until the result fits within maxLength.
            for (var chars = Math.Min(contentBudget, bytes.Length); chars > 0; chars--)
            {
                var candidate = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(bytes, 0, chars) + "';");
                if (candidate.Length <= maxLength)
                    return candidate;
            }
            return Encoding.UTF8.GetBytes("';");
        }
    }
}
