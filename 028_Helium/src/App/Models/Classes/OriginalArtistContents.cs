/*
 * Holds an artist's descriptive record as flat, editable values and converts it to and from a
 * PluginArtist. ToOriginalArtistContents picks the picture path and joins each list from the
 * plugin into one string, with a carriage-return/line-feed pair between entries. ToPluginArtist
 * splits those strings back into lists. Equals, GetHashCode and GetDifferences all walk the same
 * twenty properties and leave out OriginalArtistId and OriginalArtistName. Two records for
 * different artists with identical details therefore compare equal and report no differences.
 */
using System.IO;
using BrateRix.Abstractions.Entities;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Models.Classes
{
    public class OriginalArtistContents : IEquatable<OriginalArtistContents>
    {
        /// <summary>
        /// Neither conversion below reads or sets this or OriginalArtistName, so a converted record
        /// keeps 0 and null here.
        /// </summary>
        public int OriginalArtistId { get; set; }
        public string OriginalArtistName { get; set; }
        public string BornName { get; set; }
        /// <summary>
        /// Compared like the other details, but ToOriginalArtistContents never fills it and
        /// ToPluginArtist never passes it on.
        /// </summary>
        public string SortOrder { get; set; }
        public string Country { get; set; }
        public string ArtistUrl { get; set; }
        public bool IsGroup { get; set; }

        /// <summary>
        /// Formed and Disbanded are copied as they are in both directions.
        /// </summary>
        public int Formed { get; set; }
        public int Disbanded { get; set; }

        /// <summary>
        /// As built by ToOriginalArtistContents, FormedDate is the formed month and day as two
        /// digits each, or empty when the month is 0 or less; for example, month 3 and day 7 give
        /// "0307". DisbandedDate is not filled there, and neither string goes back into a
        /// PluginArtist.
        /// </summary>
        public string FormedDate { get; set; }
        public string DisbandedDate { get; set; }

        public string Biography { get; set; }
        /// <summary>
        /// Aka, GroupMembers and MemberOf keep one entry per line, separated by CRLF. They are
        /// empty rather than null when built from a PluginArtist.
        /// </summary>
        public string Aka { get; set; }
        public string GroupMembers { get; set; }
        public string MemberOf { get; set; }

        /// <summary>
        /// Similar through Performed use the same CRLF-joined form; Performed is filled from the
        /// plugin's PerformedSongsBy.
        /// </summary>
        public string Similar { get; set; }
        public string InfluencedBy { get; set; }
        public string Followers { get; set; }
        public string SeeAlso { get; set; }
        public string Performed { get; set; }

        public string DiscogsArtistId { get; set; }

        /// <summary>
        /// Picture path chosen in ToOriginalArtistContents; it is passed back as
        /// PluginArtist.ImageName.
        /// </summary>
        public string ImageSource { get; set; }


        // Methods for equals, gethash etc...
        public bool Equals(OriginalArtistContents? other)
        {
            // A null argument is never equal; otherwise every compared property must match, and ==
            // compares strings by ordinal value.
            if (other == null) return false;

            return BornName == other.BornName && SortOrder == other.SortOrder && Country == other.Country && ArtistUrl == other.ArtistUrl
                    && IsGroup == other.IsGroup && Formed == other.Formed && Disbanded == other.Disbanded && FormedDate == other.FormedDate
                    && DisbandedDate == other.DisbandedDate && Biography == other.Biography && Aka == other.Aka && GroupMembers == other.GroupMembers
                    && MemberOf == other.MemberOf && Similar == other.Similar && InfluencedBy == other.InfluencedBy && Followers == other.Followers
                    && SeeAlso == other.SeeAlso && DiscogsArtistId == other.DiscogsArtistId && ImageSource == other.ImageSource && Performed == other.Performed;
        }

        public override bool Equals(object? obj)
        {
            // The exact-type check makes a derived-class instance unequal to a base instance even
            // when all compared properties match, which keeps the comparison symmetric.
            if (obj == null || GetType() != obj.GetType()) return false;

            return Equals((OriginalArtistContents)obj);
        }

        /// <summary>
        /// Feeds exactly the properties Equals compares, so equal records always hash alike; if one
        /// list changes without the other, lookups in hash sets and dictionaries stop finding equal
        /// records.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(BornName);
            hashCode.Add(SortOrder);
            hashCode.Add(Country);
            hashCode.Add(ArtistUrl);
            hashCode.Add(IsGroup);
            hashCode.Add(Formed);
            hashCode.Add(Disbanded);
            hashCode.Add(FormedDate);
            hashCode.Add(DisbandedDate);
            hashCode.Add(Biography);
            hashCode.Add(Aka);
            hashCode.Add(GroupMembers);
            hashCode.Add(MemberOf);
            hashCode.Add(Similar);
            hashCode.Add(InfluencedBy);
            hashCode.Add(Followers);
            hashCode.Add(SeeAlso);
            hashCode.Add(Performed);
            hashCode.Add(DiscogsArtistId);
            hashCode.Add(ImageSource);

            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Returns the names of the compared properties whose values differ, in declaration order;
        /// for example, a different Country and Biography give ["Country", "Biography"], and an
        /// identical record gives an empty list. The argument must not be null, since its
        /// properties are read directly.
        /// </summary>
        public List<string> GetDifferences(OriginalArtistContents other)
        {
            var diff = new List<string>();
            if (BornName != other.BornName) diff.Add("BornName");
            if (SortOrder != other.SortOrder) diff.Add("SortOrder");
            if (Country != other.Country) diff.Add("Country");
            if (ArtistUrl != other.ArtistUrl) diff.Add("ArtistUrl");
            if (IsGroup != other.IsGroup) diff.Add("IsGroup");
            if (Formed != other.Formed) diff.Add("Formed");
            if (Disbanded != other.Disbanded) diff.Add("Disbanded");
            if (FormedDate != other.FormedDate) diff.Add("FormedDate");
            if (DisbandedDate != other.DisbandedDate) diff.Add("DisbandedDate");
            if (Biography != other.Biography) diff.Add("Biography");
            if (Aka != other.Aka) diff.Add("Aka");
            if (GroupMembers != other.GroupMembers) diff.Add("GroupMembers");
            if (MemberOf != other.MemberOf) diff.Add("MemberOf");
            if (Similar != other.Similar) diff.Add("Similar");
            if (InfluencedBy != other.InfluencedBy) diff.Add("InfluencedBy");
            if (Followers != other.Followers) diff.Add("Followers");
            if (SeeAlso != other.SeeAlso) diff.Add("SeeAlso");
            if (Performed != other.Performed) diff.Add("Performed");
            if (DiscogsArtistId != other.DiscogsArtistId) diff.Add("DiscogsArtistId");
            if (ImageSource != other.ImageSource) diff.Add("ImageSource");

            return diff;
        }
    }

    public static class OriginalArtistContentsExtension
    {
        /// <summary>
        /// Every other field of the result comes straight from src. Only the picture path depends
        /// on overwritePicture, originalPicture and the file system, and logger only receives debug
        /// notes about that choice.
        /// </summary>
        public static OriginalArtistContents ToOriginalArtistContents(this PluginArtist src,
                                                                      bool overwritePicture,
                                                                      string originalPicture,
                                                                      IImLog logger)
        {
            // Select picture location.
            var imageSource = originalPicture;

            // Three cases. With overwrite on and a non-blank plugin image, the plugin image wins.
            // Otherwise, if no file exists at originalPicture, the plugin image is used when
            // non-blank and originalPicture is kept when it is blank. If the file exists,
            // originalPicture is kept; for example, overwrite false with an existing file gives
            // originalPicture.
            if (overwritePicture && !string.IsNullOrWhiteSpace(src.ImageName))
            {
                imageSource = src.ImageName;
                logger.Debug("overwrite and source is not null: " + imageSource);
            }
            else if(!File.Exists(originalPicture))
            {
                imageSource = !string.IsNullOrWhiteSpace(src.ImageName)
                                       ? src.ImageName
                                       : originalPicture;
                logger.Debug("Not overwrite and source does not exist: " + imageSource);
            }

            // A null list on src becomes an empty string rather than null, so ToPluginArtist can
            // call Split on it without a null check.
            return new OriginalArtistContents
            {
                BornName = src.BornName,
                Biography = src.Biography,
                Formed = src.Formed,
                Disbanded = src.Disbanded,
                Country = src.Country,
                IsGroup = src.IsGroup,
                ArtistUrl = src.ArtistUrl,
                Aka = src.Akas != null ? string.Join("\r\n", src.Akas) : string.Empty,
                GroupMembers = src.GroupMembers != null ? string.Join("\r\n", src.GroupMembers) : string.Empty,
                MemberOf = src.MemberOf != null ? string.Join("\r\n", src.MemberOf) : string.Empty,
                Similar = src.SimilarArtists != null ? string.Join("\r\n", src.SimilarArtists) : string.Empty,
                InfluencedBy = src.InfluencedBy != null ? string.Join("\r\n", src.InfluencedBy) : string.Empty,
                Followers = src.Followers != null ? string.Join("\r\n", src.Followers) : string.Empty,
                SeeAlso = src.SeeAlso != null ? string.Join("\r\n", src.SeeAlso) : string.Empty,
                Performed = src.PerformedSongsBy != null ? string.Join("\r\n", src.PerformedSongsBy) : string.Empty,
                DiscogsArtistId = src.DiscogsArtistId,
                ImageSource = imageSource,
                FormedDate = src.FormedMonth > 0 ? $"{src.FormedMonth:D2}{src.FormedDay:D2}" : string.Empty
            };
        }

        /// <summary>
        /// Splitting with RemoveEmptyEntries turns an empty string into an empty list and drops
        /// blank lines, so ["A", "", "B"] comes back as ["A", "B"]. Each of the eight list strings
        /// must be non-null here; values from ToOriginalArtistContents always are. FormedDate,
        /// DisbandedDate and SortOrder are not carried over.
        /// </summary>
        public static PluginArtist ToPluginArtist(this OriginalArtistContents src)
        {
            return new PluginArtist
            {
                BornName = src.BornName,
                Biography = src.Biography,
                ArtistUrl = src.ArtistUrl,
                Country = src.Country,
                Formed = src.Formed,
                Disbanded = src.Disbanded,
                IsGroup = src.IsGroup,
                DiscogsArtistId = src.DiscogsArtistId,
                Akas = [.. src.Aka.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                GroupMembers = [.. src.GroupMembers.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                MemberOf = [.. src.MemberOf.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                SimilarArtists = [.. src.Similar.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                InfluencedBy = [.. src.InfluencedBy.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                Followers = [.. src.Followers.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                SeeAlso = [.. src.SeeAlso.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                PerformedSongsBy = [.. src.Performed.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)],
                ImageName = src.ImageSource,
            };
        }
    }
}
