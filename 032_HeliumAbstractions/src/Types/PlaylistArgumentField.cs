/*
 * Names a playlist argument field and the PlaylistOperators value applied to it.
 */
namespace Helium.Abstractions.Types
{
    public class PlaylistArgumentField
    {
        #region Properties

        public string Name { get; set; }

        public PlaylistOperators Operator { get; set; }

        #endregion
    }
}
