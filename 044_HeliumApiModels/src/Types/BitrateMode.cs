/*
 * Lists bitrate modes; declaration order fixes the codes, Unknown being 0.
 */
namespace Helium.Api.Models.Types;

public enum BitrateMode
{
    Unknown,
    Custom,
    Constant,
    Variable
}
