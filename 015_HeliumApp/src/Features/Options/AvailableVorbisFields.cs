using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalreLia.TagFormats.Vorbis;

namespace Helium.App.Features.Options;

/// <summary>
/// One field of the Vorbis mapping: ListName is the name of its list in VorbisFrameConverter, DisplayName the
/// name the tags page shows.
/// </summary>
public class AvailableVorbisField
{
    public string DisplayName { get; set; }
    public string ListName { get; set; }
}

/// <summary>
/// The mapped Vorbis fields the tags page lets the user edit, one for each name list of VorbisFrameConverter.
/// </summary>
public class AvailableVorbisFields
{
    public List<AvailableVorbisField> VorbisItems { get; set; } = [];

    /// <summary>
    /// Lists every public name list of VorbisFrameConverter in declaration order; "ArtistList" shows as "Artist".
    /// </summary>
    public void DefaultPopulate()
    {
        VorbisItems = typeof(VorbisFrameConverter)
            .GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.FieldType == typeof(List<string>))
            .Select(x => new AvailableVorbisField
            {
                ListName = x.Name,
                DisplayName = x.Name.EndsWith("List") ? x.Name[..^4] : x.Name
            })
            .ToList();
    }
}
