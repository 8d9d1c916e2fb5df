/*
 * Encrypts a password and checks an input against the stored correct value.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface IPasswordProvider
    {
        string Encrypt(string input);
        bool Validate(string input, string correct);
    }
}
