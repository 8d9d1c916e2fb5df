using ZalreLia.Abstractions.Interfaces;

namespace Helium.Abstractions.Interfaces.TagToFilename
{
    // Used for giving a track info about prefix/suffix
    public interface IIMAudioFileTemplateStringParser
    {
        /// <summary>
        /// Expands a template string with values from the audio file.
        /// </summary>
        string Parse(string templateString, IIMAudioFile audioFile);
    }
}
