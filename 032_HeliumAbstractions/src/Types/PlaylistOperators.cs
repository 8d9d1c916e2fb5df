/*
 * Lists the two comparison operators for playlist conditions.
 */
namespace Helium.Abstractions.Types; 

public enum PlaylistOperators {
    Is,
    IsNot
}
