/*
 * Pairs a display label with an integer value, and ToString returns the label so list controls
 * show it.
 */
namespace Helium.App.Features.CdRipper;

public class SpeedOption
{
    public string Text { get; set; }
    public int Value { get; set; }

    public SpeedOption(string text, int value)
    {
        Text = text;
        Value = value;
    }

    public override string ToString() => Text;
}
