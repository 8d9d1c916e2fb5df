/*
 * Marker attributes with no behaviour of their own; the invocator attribute can optionally name
 * the parameter that carries a property name.
 */
using System;

namespace Helium.App.Models.Properties
{
    /// <summary>
    /// Annotation attributes the models mark members with (read only by analysis tools).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute() { }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        /// <summary>
        /// Set only by the one-argument constructor; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        public string ParameterName { get; private set; }
    }
}
