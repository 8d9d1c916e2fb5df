using System.Text;

namespace Streamer.Launcher.Helpers
{
    /// <summary>
    /// Helper class for password operations - DRY principle compliance
    /// </summary>
    public class PasswordHelper
    {
        /// <summary>
        /// Masks password with asterisks for display
        /// </summary>
        /// <param name="password">Password to mask</param>
        /// <returns>Masked password string</returns>
        public static string MaskPassword(string password)
        {
            // Both null and empty input return an empty string, so callers never get null back.
            if (string.IsNullOrEmpty(password))
                return string.Empty;

            var masked = new StringBuilder();
            // Writes one asterisk per char, so the mask shows the length. For example, "abc1"
            // becomes "****".
            foreach (var _ in password)
            {
                masked.Append("*");
            }
            return masked.ToString();
        }
    }
}
