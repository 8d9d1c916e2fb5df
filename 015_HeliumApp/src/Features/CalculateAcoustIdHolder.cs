/*
 * Builds the script line for a "Calculate AcoustId" action: the track's AcoustId is set from a
 * remote call on the track's full file name. The other properties only hold action-manager state;
 * none of them change the produced text.
 */
using System.Text;
using Helium.Abstractions.Types;
using Helium.App.Features.ActionManager;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features;

public class CalculateAcoustIdHolder : IActionManagerHolder
{
    public bool Cancelled { get; set; }
    public ActionManagerActionType ActionType { get; set; }
    public string Content { get; set; } = null!;
    public string Prefix { get; set; } = null!;
    public string Suffix { get; set; } = null!;
    public ActionManagerFieldType FieldType { get; set; }
    public ActionManagerFieldType FieldTypeTo { get; set; }
    public ActionDeleteTagTypes DeleteTagType { get; set; }

    public string ResultingText
    {
        get
        {
            var sb = new StringBuilder();
            // The text is fixed, so Content, Prefix, Suffix and the field types have no effect
            // here; AppendLine ends it with a newline.
            sb.AppendLine("track.AcoustId = host.RemoteCalls.CalculateAcoustId(track.FullFilename);");
            return sb.ToString();
        }
    }

    public string DisplayName => "Calculate AcoustId";
    public bool CaseSensitive { get; set; }
    public CapitalizationType CapitalizationType { get; set; }
    public ReleaseTypes SelectedReleaseType { get; set; }
    public int SelectedRating { get; set; }
    public float SelectedTemperature { get; set; }
}
