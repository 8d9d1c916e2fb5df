/*
 * Declares a sealed, parameter-only attribute with an empty constructor and no state.
 */
using System;

namespace Streamer.Launcher.Annotations;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class InstantHandleAttribute : Attribute
{
    public InstantHandleAttribute()
    {
    }
}
