/*
 * Names a temperature argument field and the TemperatureOperators value applied to it.
 */
namespace Helium.Abstractions.Types
{
    public class TemperatureArgumentField
    {
        #region Properties

        public string Name { get; set; }

        public TemperatureOperators Operator { get; set; }

        #endregion
    }
}
