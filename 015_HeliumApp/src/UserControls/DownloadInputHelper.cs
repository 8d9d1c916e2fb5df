namespace Helium.App.UserControls
{
    /// <summary>
    /// The artist and album an album-data download searches for (the tag editor's download tab); GotResult tells whether
    /// the input window was confirmed.
    /// </summary>
    public class DownloadInputHelper
    {
        public string Artist { get; set; }
        public string Album { get; set; }
        public bool GotResult { get; set; }
    }
}
