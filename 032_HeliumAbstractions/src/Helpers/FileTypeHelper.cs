/*
 * Maps a file name to an audio MIME type by looking at its extension.
 */
using System.IO;

namespace Helium.Abstractions.Helpers
{
    public class FileTypeHelper
    {
        public static string GetMimeTypeByFileName(string filename)
        {
            // Lowercasing first makes the match case-insensitive, so Song.FLAC gives audio/flac.
            // The filename must not be null.
            switch (Path.GetExtension(filename.ToLower()))
            {
                case ".mp4":
                case ".m4a":
                    return "audio/mp4";
                case ".wma":
                    return "audio/x-ms-wma";
                case ".ogg":
                    return "audio/ogg";
                case ".flac":
                    return "audio/flac";
                case ".ape":
                    return "audio/x-monkeys-audio";
                case ".mp+":
                    return "audio/mpeg";
                case ".mpc":
                    return "audio/x-musepack";
                case ".wv":
                    return "audio/wavpack";
                case ".wav":
                    return "audio/wav";
            }

            // Any other extension, and a name with none, falls back to audio/mpeg; for example,
            // .mp3 lands here.
            return "audio/mpeg";
        }
    }
}
