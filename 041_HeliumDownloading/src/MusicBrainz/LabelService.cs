/*
 * Builds a label record from MusicBrainz and, when the label has a Discogs link, fills its gaps
 * from Discogs. GetLabelInformationFromURL looks the label up and copies its name, disambiguation,
 * area and life-span years. It then rewrites the Discogs web link into an API URL and fetches that
 * through DownloadFromDiscogs. MergeData folds the Discogs result into the MusicBrainz record,
 * whose values take precedence.
 */
using BrateRix.Abstractions.Entities;
using MetaBrainz.MusicBrainz;

namespace Helium.Downloading.MusicBrainz;

public class LabelService
{
    public async Task<PluginLabelInformation> GetLabelInformationFromURL(string url)
    {
        var outputData = new PluginLabelInformation();
        var query = new Query("helium", "1.0");
        // The argument must be a GUID string, since Guid.Parse throws FormatException otherwise;
        // URL relationships are requested so that the Discogs link below can be found.
        var g = await query.LookupLabelAsync(Guid.Parse(url), Include.UrlRelationships);
        outputData.Profile = g.Disambiguation;
        outputData.Name = g.Name;
        outputData.Country = g.Area?.Name;
        if (g.LifeSpan != null)
        {
            if (g.LifeSpan.Begin != null)
            {
                outputData.Formed = g.LifeSpan.Begin.Year!.Value;
            }

            if (g.LifeSpan.End != null)
            {
                outputData.Disbanded = g.LifeSpan.End.Year!.Value;
            }
        }

        if (g.Relationships != null)
        {
            // Only the first relationship whose type is "discogs", compared case-insensitively, is
            // followed.
            var discogsLink = g.Relationships.FirstOrDefault(x => x.Type.Equals("discogs", StringComparison.CurrentCultureIgnoreCase));
            if (discogsLink != null)
            {
                outputData.DiscogsUrl = discogsLink.Url.ToString().Replace("https://www.discogs.com/label/", "https://api.discogs.com/labels/");
                var discogsInfo = await DownloadFromDiscogs(outputData.DiscogsUrl);
                MergeData(outputData, discogsInfo);
            }
        }
        return outputData;
    }

    /// <summary>
    /// Fills only the fields still empty on the MusicBrainz target, so Discogs data never
    /// overwrites them; years of zero or below count as unset.
    /// </summary>
    private void MergeData(PluginLabelInformation target, PluginLabelInformation source)
    {
        if (string.IsNullOrEmpty(target.Name))
        {
            target.Name = source.Name;
        }
        if (string.IsNullOrEmpty(target.ContactInfo))
        {
            target.ContactInfo = source.ContactInfo;
        }
        if (string.IsNullOrEmpty(target.ParentLabel))
        {
            target.ParentLabel = source.ParentLabel;
        }
        // The profile is replaced only when both are non-empty and the source is longer, e.g. an
        // 8-character disambiguation gives way to a 120-character Discogs profile; an empty target
        // profile stays empty.
        if (!string.IsNullOrEmpty(source.Profile) && !string.IsNullOrEmpty(target.Profile))
        {
            var sourceProfileSize = source.Profile.Length;
            if (target.Profile.Length < sourceProfileSize)
            {
                target.Profile = source.Profile;
            }
        }

        if (target.Formed <= 0)
        {
            target.Formed = source.Formed;
        }

        if (target.Disbanded <= 0)
        {
            target.Disbanded = source.Disbanded;
        }

        if (string.IsNullOrEmpty(target.WebPage))
        {
            target.WebPage = source.WebPage;
        }

        if (string.IsNullOrEmpty(target.ImageName))
        {
            target.ImageName = source.ImageName;
        }

        if (string.IsNullOrEmpty(target.LabelCode))
        {
            target.LabelCode = source.LabelCode;
        }

        if (string.IsNullOrEmpty(target.Country))
        {
            target.Country = source.Country;
        }

        if (target.Sublabels == null || target.Sublabels.Count() == 0)
        {
            target.Sublabels = source.Sublabels;
        }
    }

    private async Task<PluginLabelInformation> DownloadFromDiscogs(string url)
    {
        Discogs.LabelService labelService = new Discogs.LabelService();
        return await labelService.GetLabelInformationFromURL(url);
    }
}
