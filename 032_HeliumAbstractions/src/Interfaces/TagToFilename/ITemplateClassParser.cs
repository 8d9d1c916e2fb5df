/*
 * Parses a template against a track and returns a parsed template from the TagToFilename models
 * namespace.
 */
using NeonScripting;
using Helium.Abstractions.Interfaces.Models;

using TagToFilename.Models;

namespace Helium.Abstractions.Interfaces.TagToFilename
{
    public interface ITemplateClassParser
    {
        global::TagToFilename.Models.IParsedTemplate Parse(ITemplate template, INeonTrack audioFile);
    }
}
