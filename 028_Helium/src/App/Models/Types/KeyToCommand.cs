/*
 * Binds a key name and a modifier name to one AvailableKeyCommands value.
 */
using Newtonsoft.Json;

namespace Helium.App.Models.Types
{
    public class KeyToCommand
    {
        public string Key { get; set; }
        public string Modifier { get; set; }
        public AvailableKeyCommands Command { get; set; }
    }
}
