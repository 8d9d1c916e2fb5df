/*
 * Lists three genre connection kinds, artist, label and year; Artist is zero.
 */
namespace Helium.App.ViewModels;

public enum GenreConnectionType
{
    Artist,
    Label,
    Year
}
