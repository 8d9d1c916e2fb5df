/*
 * Builds a PluginLabelInformation for a MusicBrainz label id by looking the label up with its
 * relationships and copying the disambiguation, name, area and life span years. When a Discogs
 * relationship is present, it fetches the Discogs label and merges it in. MergeData keeps every
 * MusicBrainz value that is set and takes Discogs values only for blank strings, non-positive
 * years and empty sublabel lists, with a separate length rule for the profile.
 */
using BrateRix.Abstractions.Entities;
using MetaBrainz.MusicBrainz.Interfaces.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using MetaBrainz.MusicBrainz;

namespace Helium.Downloading.MusicBrainz;

public class MusicBrainzLabelService
{
    /// <summary>
    /// url is parsed as a Guid, so it must be a MusicBrainz label id rather than a link; any other
    /// text makes Guid.Parse throw.
    /// </summary>
    public static async Task<PluginLabelInformation> GetLabelInformationFromUrl(string url)
    {
        var label = new PluginLabelInformation();
        var q = new Query("helium", "1.0");
        var theLabel = await q.LookupLabelAsync(Guid.Parse(url), Include.Relationships);

        label.Profile = theLabel.Disambiguation;
        label.Name = theLabel.Name;
        // Country stays null when the label has no area.
        label.Country = theLabel?.Area?.Name;

        if (theLabel.LifeSpan != null)
        {
            // Formed and Disbanded keep their default when a date is missing, and MergeData fills
            // any value of zero or less from Discogs.
            if (theLabel.LifeSpan.Begin != null)
            {
                label.Formed = theLabel.LifeSpan.Begin.Year.Value;
            }

            if (theLabel.LifeSpan.End != null)
            {
                label.Disbanded = theLabel.LifeSpan.End.Year.Value;
            }
        }

        if (theLabel.Relationships != null)
        {
            // The first discogs-typed relationship is used. Its web label path is rewritten into
            // the API labels path before the Discogs request.
            var discogsRelation = theLabel.Relationships.FirstOrDefault(x => x.Type.Equals("discogs", StringComparison.CurrentCultureIgnoreCase));
            if (discogsRelation != null)
            {
                label.DiscogsUrl = discogsRelation.Url.ToString().Replace("https://www.discogs.com/label/", "https://api.discogs.com/labels/");
                var secondarylabel = await DownloadFromDiscogs(label.DiscogsUrl);
                MergeData(label, secondarylabel);
            }
        }

        return label;
    }

    /// <summary>
    /// Same fill-if-blank rule as the artist merge: the MusicBrainz value is kept whenever it is
    /// non-empty or positive, and the Discogs value is taken otherwise.
    /// </summary>
    private static void MergeData(PluginLabelInformation target, PluginLabelInformation source)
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

        // Profile is replaced only when both sides are non-empty and the Discogs text is longer,
        // for example 15 characters against 250; a null or empty target Profile is not filled by
        // this rule.
        if (!string.IsNullOrEmpty(source.Profile) && !string.IsNullOrEmpty(target.Profile))
        {
            var sourceLength = source.Profile.Length;
            if (target.Profile.Length < sourceLength)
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

        if (target.Sublabels == null || target.Sublabels.Count == 0)
        {
            target.Sublabels = source.Sublabels;
        }
    }

    private static async Task<PluginLabelInformation> DownloadFromDiscogs(string url)
    {
        var discogLabelService = new Discogs.DiscogsLabelService();
        return await discogLabelService.GetLabelInformationFromURL(url);
    }
}
