/*
 * Classes that a Discogs artist document is read into. Image also appears in release documents,
 * and DiscogsPlugin passes such an images array to DiscogsHelper.GetImageResult to choose the
 * picture it downloads.
 */
namespace DiscogsPlugin.Types
{
    /// <summary>
    /// An artist document (/artists/{id}); lowercase names bind to the JSON fields.
    /// </summary>
    public class ArtistDetailsResponse
    {
        public string name { get; set; }
        public string realname { get; set; }
        public string profile { get; set; }
        public string resource_url { get; set; }
        public string[] urls { get; set; }
        /// <summary>
        /// Each alias, member and group entry keeps only its name.
        /// </summary>
        public Alias[] aliases { get; set; }
        public Member[] members { get; set; }
        public Group[] groups { get; set; }
        public Image[] images { get; set; }
    }

    public class Alias
    {
        public string name { get; set; }
    }

    public class Member
    {
        public string name { get; set; }
    }

    public class Group
    {
        public string name { get; set; }
    }

    /// <summary>
    /// type is "primary" or "secondary".
    /// </summary>
    public class Image
    {
        public string type { get; set; }
        public string uri { get; set; }
        public int width { get; set; }
        public int height { get; set; }
    }
}
