namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// The library user whose ratings and settings are read and written.
    /// </summary>
    public interface ICurrentUser
    {
        int UserId { get; }
    }
}
