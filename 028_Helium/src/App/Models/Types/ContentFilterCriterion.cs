/*
 * Immutable value pairing a field name with any object; equality compares both.
 */
namespace Helium.App.Models.Types
{
    public readonly record struct ContentFilterCriterion(string Field, object Value);
}
