/*
 * Holder whose script is one fixed call that calculates album gain across host.Tracks; every other
 * property is stored but has no effect on ResultingText.
 */
using System.Text;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    internal class CalculateAlbumGainHolder : IActionManagerHolder
    {
        public bool Cancelled { get; set; }
        public ActionManagerActionType ActionType { get; set; }
        public string Content { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public ActionManagerFieldType FieldType { get; set; }
        public ActionManagerFieldType FieldTypeTo { get; set; }
        public ActionDeleteTagTypes DeleteTagType { get; set; }

        public string ResultingText
        {
            get
            {
                var builder = new StringBuilder();
                // Unlike the per-track holders, this passes the whole track collection, and Append
                // leaves no trailing newline, so the output is exactly this one statement.
                builder.Append("host.RemoteCalls.CalculateAlbumGain(host.Tracks);");
                return builder.ToString();
            }
        }

        /// <summary>
        /// Fixed label; no field or option appears in it.
        /// </summary>
        public string DisplayName => "Calculate album gain";
        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
