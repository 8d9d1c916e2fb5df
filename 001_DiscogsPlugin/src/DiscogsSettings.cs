/*
 * Plugin settings loaded from discogs.json; MaxImages is its only setting.
 */
using BrateRix.Abstractions.Helpers;
using System.Text.Json;

namespace DiscogsPlugin
{
    public class DiscogsSettings
    {
        public int MaxImages { get; set; }
    }
}
