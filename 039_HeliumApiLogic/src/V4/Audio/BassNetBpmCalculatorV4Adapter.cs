/*
 * Adapts a Models.Interfaces BPM calculator to the V4 IBpmCalculator interface, passing each
 * Calculate call straight to the wrapped instance.
 */
using Helium.Api.Models.V4.Interfaces;

namespace Helium.Api.Logic.V4.Audio
{
    public class BassNetBpmCalculatorV4Adapter : IBpmCalculator
    {
        private Models.Interfaces.IBpmCalculator _inner;

        public BassNetBpmCalculatorV4Adapter(Models.Interfaces.IBpmCalculator inner)
        {
            _inner = inner;
        }
        public double Calculate(string filename)
        {
            return _inner.Calculate(filename);
        }
    }

}
