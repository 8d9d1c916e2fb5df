/*
 * Plain mutable holder of three integer import progress counters.
 */
namespace Helium.App.Types;

public class ImportProgressReport
{

    public int CurrentProgress { get; set; }

    public int TotalSteps { get; set; }

    public int CurrentStep { get; set; }
}
