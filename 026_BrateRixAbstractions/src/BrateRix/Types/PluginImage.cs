/*
 * Describes one image a plug-in found: its file, pixel size and the name of the plug-in that
 * reported it.
 */
namespace BrateRix.Types
{
    public class PluginImage
    {
        public string Filename { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string FoundByPlugin { get; set; }
        /// <summary>
        /// Width 640 and Height 480 give "640*480"; unset sizes give "0*0".
        /// </summary>
        public string SizeString
        {
            get
            {
                return string.Format("{0}*{1}", this.Width, this.Height);
            }
        }
        public int Id { get; set; }
    }
}
