/*
 * Holds the file extensions and the open-dialog filter text used to pick out audio and picture
 * files.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Constants
{
    public static class FileFilterConstants
    {
        public static readonly List<string> AllAudioFilesFilterList = new List<string>()
        {
            ".mp3",".mpc",".mp+",".mp4",".m4a",".m4b",".flac",
            ".wav",".wave",".m4p",".ogg",".wma",".aac",".ape",".wv"
        };

        /// <summary>
        /// Names the same fifteen audio extensions as the list above, in a different order, as
        /// semicolon-separated wildcards after a label.
        /// </summary>
        public static readonly string AudioFileFilterOpenDialog = "Audio files | *.mp3;*.mpc;*.mp+;*.mp4;*.m4a;*.m4b;*.m4p;*.flac;*.wav;*.wave;*.ogg;*.wma;*.aac;*.ape;*.wv";

        public static readonly List<string> AllPictureFilesFilterList = new List<string>()
        {
            ".png",".jpg",".jpeg"
        };  
    } // end class FileFilterConstants
}
