using System.Windows.Media;
using Helium.Abstractions.Models;

namespace Helium.App.Types;

/// <summary>
/// One row of the user manager's list: the user and what its avatar shows (brush, initial, picture).
/// </summary>
public class UserContainer
{
    public HeliumUser User { get; set; }

    public Brush Color { get; set; }

    public string InitialChar { get; set; }

    public string VisualName { get; set; }

    public bool HasAvatar { get; set; }

    public byte[] AvatarImage { get; set; }
}
