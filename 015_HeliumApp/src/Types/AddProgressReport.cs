/*
 * Plain mutable holder of five integer progress counters, with no validation or logic.
 */
namespace Helium.App.Types;

public class AddProgressReport
{

    public int Progress { get; set; }

    public int TotalSteps { get; set; }

    public int TotalProgress { get; set; }

    public int SubValue { get; set; }

    public int SubTotal { get; set; }
}
