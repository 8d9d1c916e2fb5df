using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// Indicates that marked element should be localized or not.
/// </summary>
/// <example><code>
/// [LocalizationRequiredAttribute(true)]
/// public class Foo {
///   private string str = "my string"; // Warning: Localizable string
/// }
/// </code></example>
[AttributeUsage(AttributeTargets.All, Inherited = true)]
public sealed class LocalizationRequiredAttribute : Attribute
{
    /// <summary>
    /// Same as passing true, so LocalizationRequired used alone marks the element as needing
    /// localization.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true) { }

    public LocalizationRequiredAttribute(bool required)
    {
        Required = required;
    }

    /// <summary>
    /// Returns whether the value of the given <see cref="LocalizationRequiredAttribute"/> is required.
    /// </summary>
    public bool Required { get; private set; }
}
