using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// Indicates that the method raises INotifyPropertyChanged.PropertyChanged for the property named
/// by its string parameter.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
{
    public NotifyPropertyChangedInvocatorAttribute()
    {
    }

    public NotifyPropertyChangedInvocatorAttribute(string parameterName)
    {
        ParameterName = parameterName;
    }

    public string ParameterName { get; private set; }
}
