/*
 * Holds relative image path templates for the music explorer views, each with one {0} slot to
 * fill, and a fixed set of node types that IsNodeCustamizable tests membership against.
 */
using System.Collections.Generic;
using Helium.Models;

namespace Helium.Business.Helpers
{
    public class MusicExplorerHelper

    {
        /// <summary>
        /// Each template takes one argument, e.g. string.Format(RatingImageFormat, 4) gives
        /// /Images/ratings/rating4.png.
        /// </summary>
        public static string ImageFormat = "/Images/MusicExplorer/{0}.png";
        public static string RatingImageFormat = "/Images/ratings/rating{0}.png";
        public static string ReleaseTypeImageFormat = "/Images/releasetypes/{0}.png";
        public static string QualityImageFormat = "/Images/qualities/{0}.png";

        /// <summary>
        /// Any NodeType not listed here makes IsNodeCustamizable return false; the list is built
        /// once and shared by every call.
        /// </summary>
        private static List<NodeType> customizableNodeTypes = new List<NodeType>()
        {
            NodeType.Artist,
            NodeType.ArtistGroup,
            NodeType.Album,
            NodeType.BonusSong,
            NodeType.Cover,
            NodeType.Hardstyle,
            NodeType.Hidden,
            NodeType.Normal,
            NodeType.Padring,
            NodeType.Song,
            NodeType.WMV,
            NodeType.Archive,
            NodeType.Biography,
            NodeType.BootlegDistribution,
            NodeType.Compilation,
            NodeType.DVB,
            NodeType.DVDR,
            NodeType.Image,
            NodeType.Pennant,
            NodeType.RadioShow,
            NodeType.Single,
            NodeType.Track,
            NodeType.Vinyl,
            NodeType.VinylRip,
            NodeType.Video,
            NodeType.Other
        };

        public static bool IsNodeCustamizable(NodeType nodeType)
        {
            return customizableNodeTypes.Contains(nodeType);
        }
    }
}
