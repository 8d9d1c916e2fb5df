/*
 * Supplies path templates for explorer node, rating, release-type and quality images, and checks
 * whether a node type is in the customizable set.
 */
using Helium.App.Models;
namespace Helium.Models.Helpers
{
    public class MusicExplorerHelper
    {
        public static string ImageFormat = "/Images/MusicExplorer/{0}.png";
        public static string RatingImageFormat = "/Images/ratings/rating{0}.png";
        public static string ReleaseTypeImageFormat = "/Images/releasetypes/{0}.png";
        public static string QualityImageFormat = "/Images/qualities/{0}.png";

        public static bool IsNodeCustamizable(NodeType nodeType)
        {
            return MusicExplorerSettings.Instance.CustomizableNodes.Contains(nodeType);
        }
    }
}
