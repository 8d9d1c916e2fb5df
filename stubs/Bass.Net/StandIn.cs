// Stand-in for Bass.Net / the native BASS library: the engine state the stand-in keeps
// (last error per thread, initialised flag, plugin handles). No audio is played or decoded.
using System.IO;
using System.Threading;

namespace Un4seen.Bass
{
    internal static class StandIn
    {
        [System.ThreadStatic]
        private static BASSError _lastError;

        private static int _nextHandle;

        internal static bool Initialized;

        internal static BASSError LastError => _lastError;

        internal static void Ok() => _lastError = BASSError.BASS_OK;

        internal static void Fail(BASSError error) => _lastError = error;

        internal static int NewHandle() => Interlocked.Increment(ref _nextHandle);

        /// <summary>No stream can be made: a missing file cannot be opened, any other file has no decoder here.</summary>
        internal static int NoStream(string file)
        {
            Fail(string.IsNullOrEmpty(file) || !File.Exists(file) ? BASSError.BASS_ERROR_FILEOPEN : BASSError.BASS_ERROR_FORMAT);
            return 0;
        }

        internal static int NoHandle()
        {
            Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return 0;
        }

        internal static bool False()
        {
            Fail(BASSError.BASS_ERROR_NOTAVAIL);
            return false;
        }
    }
}
