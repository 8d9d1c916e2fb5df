/*
 * Plain holder pairing a detail id with the strings Desc and Cont.
 */
namespace Helium.Dal.Core.Repositories
{
    public class MultipleCommentHolder
    {
        public int DetailId { get; set; }
        public string Desc { get; set; }
        public string Cont { get; set; }
    }
}
