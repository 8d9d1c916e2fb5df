/*
 * Extension testing whether a struct equals its default, such as 0 or false.
 */
namespace Helium.Business;

public static class UpdateLibraryExtensions
{
    public static Boolean IsDefault<T>(this T value) where T : struct =>
        value.Equals(default(T));
}
