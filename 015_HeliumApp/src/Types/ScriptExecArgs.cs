/*
 * Plain data holder pairing a file name with an integer id.
 */
namespace Helium.App.Types;

public class ScriptExecArgs
{
    public string Filename { get; set; }

    public int Id { get; set; }
}
