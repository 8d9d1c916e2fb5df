/*
 * Exposes the description and value pair of an ID3v2 TXXX user-defined text frame.
 */
namespace ZalreLia.Abstractions.Interfaces;

public interface IId3V2TxxxFrame
{
    string Description { get; set; }
    string Content { get; set; }
}
