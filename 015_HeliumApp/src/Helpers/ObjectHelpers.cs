using System.Reflection;

namespace Helium.App.Helpers;

/// <summary>
/// Reads and writes a public property by name. A property the object lacks reads as null; a value is written only
/// where the target has a writable property of that name that takes it.
/// </summary>
public static class ObjectHelpers
{
	public static object GetPropValue(object source, string name)
	{
		PropertyInfo prop = source?.GetType().GetProperty(name);
		return prop is { CanRead: true } ? prop.GetValue(source) : null;
	}

	public static void SetPropValue(this object target, string name, object value)
	{
		PropertyInfo prop = target?.GetType().GetProperty(name);
		if (prop is not { CanWrite: true })
			return;

		if (value == null ? !prop.PropertyType.IsValueType || Nullable.GetUnderlyingType(prop.PropertyType) != null
				: prop.PropertyType.IsInstanceOfType(value))
			prop.SetValue(target, value);
	}
}
