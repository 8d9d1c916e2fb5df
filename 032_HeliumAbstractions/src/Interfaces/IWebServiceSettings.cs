/*
 * Exposes the web service port, read-only.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface IWebServiceSettings
    {
        int WebservicePort { get; }
    }
}
