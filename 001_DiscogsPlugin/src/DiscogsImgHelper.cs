namespace DiscogsPlugin
{
    /// <summary>
    /// One candidate image: Size is width times height, used to pick the largest.
    /// </summary>
    public class DiscogsImgHelper
    {
        public int Size { get; set; }
        public string SourceURL { get; set; }
    }
}
