/*
 * Lists password storage forms: Plain is 0, Encrypted 1.
 */
namespace Helium.Api.Models.Types;

public enum PasswordFormat
{
    Plain,
    Encrypted
}
