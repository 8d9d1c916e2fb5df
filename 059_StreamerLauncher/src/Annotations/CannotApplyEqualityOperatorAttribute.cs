/*
 * Declares a sealed attribute with no members, usable on classes, structs and interfaces.
 */
using System;

namespace Streamer.Launcher.Annotations;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }
