/*
 * Contract exposing the list of EqItem presets and a call adding one.
 */
using System.Collections.Generic;

namespace Helium.App.Models.Types
{
    public interface IEqManager
    {
        List<EqItem> Presets { get; }

        void AddPreset(EqItem item);
    }
}
