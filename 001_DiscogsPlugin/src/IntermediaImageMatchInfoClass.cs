namespace DiscogsPlugin
{
    /// <summary>
    /// One image of a release or artist as DiscogsHelper.GetImageResult lists it.
    /// </summary>
    public class IntermediaImageMatchInfoClass
    {
        public string FullSizeURL { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string ResourceUrl { get; set; }
    }
}
