/*
 * Exposes a label's name, readable and writable.
 */
namespace Helium.Abstractions.Interfaces.Models
{
    public interface IHeliumLabel
    {
        string LabelName { get; set; }
    }
}
