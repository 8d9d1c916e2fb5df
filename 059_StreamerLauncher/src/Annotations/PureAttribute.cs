using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// Indicates that a method does not make any observable state changes.
/// The same as <c>System.Diagnostics.Contracts.PureAttribute</c>.
/// </summary>
/// <example><code>
/// [Pure] private int Multiply(int x, int y) { return x * y; }
/// public void Foo() {
///   const int a = 2, b = 2;
///   Multiply(a, b); // Warning: Return value of pure method is not used
/// }
/// </code></example>
[AttributeUsage(AttributeTargets.Method)]
public sealed class PureAttribute : Attribute
{
    /// <summary>
    /// Advisory only: nothing enforces it. Calls that ignore the return value of a marked method
    /// are flagged.
    /// </summary>
    public PureAttribute()
    {
    }
}
