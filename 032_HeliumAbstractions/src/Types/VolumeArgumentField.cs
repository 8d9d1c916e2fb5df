/*
 * Names a volume argument field and the VolumeOperators value applied to it.
 */
namespace Helium.Abstractions.Types
{
    public class VolumeArgumentField
    {
        #region Properties

        public string Name { get; set; }

        public VolumeOperators Operator { get; set; }

        #endregion
    }
}
