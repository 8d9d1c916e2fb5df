/*
 * Declares reporting of exceptions with optional properties and of feature usage with tags.
 */
namespace Helium.Api.Models.V4.Interfaces;

public interface IExceptionLess
{
    void CreateException(Exception exception, Dictionary<string, string> props = null);
    void CreateFeatureUsage(string feature, params string[] tags);
}
