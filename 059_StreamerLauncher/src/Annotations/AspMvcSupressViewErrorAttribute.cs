/*
 * Declares an empty, sealed attribute that may mark classes and methods.
 */
using System;

namespace Streamer.Launcher.Annotations;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class AspMvcSupressViewErrorAttribute : Attribute { }
