using ZalreLia.Abstractions.Interfaces;

using NeonScripting;
using Helium.Abstractions.Interfaces.Models;

namespace Helium.Abstractions.Interfaces.TagToFilename
{
    public interface IAudioFileTemplateParser
    {
        // Pass an IIMAudioFile and populate the relevant fields 
        // used to get more info when moving a file based on the template
        void Process(ref IIMAudioFile audioFile);

        // used when parsing a file from the database
        void Process(ref INeonTrack neonTrack);
    }
}
