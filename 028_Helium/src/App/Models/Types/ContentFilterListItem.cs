/*
 * Init-only entry with display text, string value, raw value and an "all" flag.
 */
namespace Helium.App.Models.Types
{
    public class ContentFilterListItem
    {
        public string? DisplayText { get; init; }
        public string? Value { get; init; }
        public object? RawValue { get; init; }
        public bool IsAllItem { get; init; }
    }
}
