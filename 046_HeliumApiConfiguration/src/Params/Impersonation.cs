/*
 * Holds an on/off flag and the user name and password for impersonation.
 */
namespace Helium.Api.Configuration.Params;

public class Impersonation {
    
    #region Properties

    public bool Enabled { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }

    #endregion Properties
}
