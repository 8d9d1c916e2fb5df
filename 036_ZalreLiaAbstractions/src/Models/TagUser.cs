namespace ZalreLia.Abstractions.Models
{
    /// <summary>
    /// A user whose name identifies his ratings (POPM e-mail) in the tags.
    /// </summary>
    public class TagUser
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string VisualName { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Other names (rating e-mails) that belong to this user.
        /// </summary>
        public List<string> Mappings { get; set; } = new List<string>();
    }
}
