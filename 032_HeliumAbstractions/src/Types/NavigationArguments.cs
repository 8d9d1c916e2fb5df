/*
 * Describes one navigation target and its optional filters. The IsSame methods decide field by
 * field whether two targets match.
 */
using ZalreLia.Abstractions.Types;
using System;

namespace Helium.Abstractions.Types
{
    public class NavFilterArguments
    {
        public bool IsFavourite { get; set; }
        public int Rating { get; set; }
        public int ReleaseYear { get; set; }
        public string Genre { get; set; }
        public ReleaseTypes ReleaseType { get; set; }
        public NavFilterTypes FilterTypes { get; set; }
        public string SearchSql { get; set; }
        public bool AlbumArtists { get; set; }

        /// <summary>
        /// Compares all eight filter fields. Strings use ==, so two null values count as equal.
        /// </summary>
        public bool IsSame(NavFilterArguments args)
        {
            if (IsFavourite == args.IsFavourite && Rating == args.Rating && ReleaseYear == args.ReleaseYear &&
                SearchSql == args.SearchSql && Genre == args.Genre && ReleaseType == args.ReleaseType &&
                FilterTypes == args.FilterTypes && AlbumArtists == args.AlbumArtists)
                return true;

            return false;
        }
    }

    public class NavigationArguments
    {
        public NavPageType NavigationPageType { get; set; }
        public int Data { get; set; }  // Id
        public DateTime? Date { get; set; } // Optional
        public NavFilterArguments FilterArguments { get; set; } // Optional
        public HeliumRelationTypes RelationType { get; set; } // Optional
        public string Artist { get; set; } // Optional
        public string StringData { get; set; } // Optional
        public int SubPage { get; set; }

        /// <summary>
        /// This instance's StringData must be non-null and equal to args.StringData, so two targets
        /// that both have null StringData never match.
        /// </summary>
        public bool IsSame(NavigationArguments args)
        {
            if (args == null)
                return false;
            // Any exception during the comparison is swallowed and the method returns false.
            try
            {
                // When args carries filters, they are compared too; if this instance has none, the
                // call throws and the catch returns false. When args has no filters, this
                // instance's filters are ignored.
                if (args.FilterArguments != null)
                {
                    if (NavigationPageType == args.NavigationPageType && Data == args.Data && 
                        Date == args.Date && StringData != null && StringData.Equals(args.StringData) && 
                        FilterArguments.IsSame(args.FilterArguments) && RelationType == args.RelationType && 
                        SubPage == args.SubPage && Artist == args.Artist)
                        return true;
                    return false;
                }

                if (NavigationPageType == args.NavigationPageType && Data == args.Data && Date == args.Date &&
                    SubPage == args.SubPage && StringData != null && StringData.Equals(args.StringData) &&
                    RelationType == args.RelationType && Artist == args.Artist)
                    return true;
            }
            catch
            {
                // No-op
            }

            return false;
        }
    }
}
