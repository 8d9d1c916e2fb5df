/*
 * Declares one template-to-string operation, overloaded for either a scripting track or an audio
 * file.
 */
using NeonScripting;
using Helium.Abstractions.Interfaces.Models;
using ZalreLia.Abstractions.Interfaces;

namespace TagToFilename
{
    public interface ITemplateStringParser
    {
        string Parse(string templateString, INeonTrack track);
        string Parse(string templateString, IIMAudioFile audioFile);
    }
}
