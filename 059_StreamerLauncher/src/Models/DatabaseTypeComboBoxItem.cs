/*
 * Pairs a display label with the DatabaseTypes value it stands for in a combo box.
 */
using Helium.Abstractions.Types;

namespace Streamer.Launcher.Models
{
    public class DatabaseTypeComboBoxItem
    {
        public string DisplayValue { get; set; }
        public DatabaseTypes DatabaseType { get; set; }
    }
}
