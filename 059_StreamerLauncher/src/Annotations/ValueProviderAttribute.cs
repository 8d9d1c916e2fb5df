using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// Indicates that user can select one of the predefined values
/// from resources, defined by specified name.
/// Use it on parameters or properties, that takes some named value.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class ValueProviderAttribute : Attribute
{
    /// <summary>
    /// Name is stored as given. Callers are expected to pass a non-null value, as NotNull on Name
    /// declares.
    /// </summary>
    public ValueProviderAttribute(string name)
    {
        Name = name;
    }

    [NotNull]
    public string Name { get; private set; }
}
