using System.Windows.Media;
using Helium.Abstractions.Models;

namespace Helium.App.Types;

/// <summary>
/// One user of the library as the user manager lists it: the user, the avatar colour and initial shown when the
/// user has no avatar picture, and the picture when there is one.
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
