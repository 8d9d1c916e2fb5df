/*
 * Lists the two comparison operators for volume conditions.
 */
namespace Helium.Abstractions.Types; 

public enum VolumeOperators {
    Is,
    IsNot,
}
