/*
 * Three picture categories; Albums is zero, so it is the default rather than a neutral value.
 */
namespace Helium.App.Helpers;

public enum DeletePictureTypes
{
    Albums,
    Artists,
    Labels
}
