/*
 * Holds one integer constant, TIMEOUT, grouped under a MySQL error-code class.
 */
namespace Helium.Dal.Core.Types
{
    public class MySqlErrorCode
    {
        public const int TIMEOUT = -2147467259;
    }
}
