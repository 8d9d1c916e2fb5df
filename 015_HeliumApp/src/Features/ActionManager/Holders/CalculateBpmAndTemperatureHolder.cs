/*
 * Holder whose script runs a combined tempo and temperature analysis on the current track's file,
 * passing its existing Bpm in, and writes back the results. Temperature is always replaced, while
 * Bpm is kept when it already holds a positive value.
 */
using System.Text;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager.Holders
{
    public class CalculateBpmAndTemperatureHolder : IActionManagerHolder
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
                builder.AppendLine($"var _bpmTempResult = host.RemoteCalls.CalculateBpmAndTemperature(track.FullFilename, track.Bpm);");
                // Fills Bpm only when it is zero or negative; Math.Round uses banker's rounding by
                // default, so 127.6 becomes 128, 126.5 becomes 126 and 127.5 becomes 128.
                builder.AppendLine($"if (track.Bpm <= 0) track.Bpm = (int)Math.Round(_bpmTempResult.Bpm);");
                builder.AppendLine($"track.Temperature = _bpmTempResult.Temperature;");
                return builder.ToString();
            }
        }

        public string DisplayName => "Calculate BPM & Temperature";
        public bool CaseSensitive { get; set; }
        public Helium.Abstractions.Types.CapitalizationType CapitalizationType { get; set; }
        public ReleaseTypes SelectedReleaseType { get; set; }
        public int SelectedRating { get; set; }
        public float SelectedTemperature { get; set; }
    }
}
