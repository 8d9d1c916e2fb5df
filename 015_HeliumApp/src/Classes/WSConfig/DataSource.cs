/*
 * Holds database connection settings as plain properties, with PasswordFormat recording whether
 * Password is stored as plain text or encrypted.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Classes.WSConfig;

public class DataSource
{
   public string DatabaseName { get; set; }
   public DatabaseTypes DatabaseType { get; set; }
   public string Filename { get; set; }
   public string Password { get; set; }
   public PasswordFormat PasswordFormat { get; set; }
   public int Port { get; set; }
   public string ServerName { get; set; }
   public string UserName { get; set; }
   public bool SecureConnection { get; set; }
}

public enum PasswordFormat
{
   /// <summary>
   /// Plain is 0, so a PasswordFormat property that is never set reads as Plain.
   /// </summary>
   Plain = 0,
   Encrypted = 1
}
