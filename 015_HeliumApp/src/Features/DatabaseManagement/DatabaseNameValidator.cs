using System.Linq;
using Helium.Abstractions.Types;

namespace Helium.App.Features.DatabaseManagement
{
    /// <summary>
    /// Checks a new library database name against the naming rules of its server before the create windows
    /// (SQL Server, MySQL/MariaDB, PostgreSQL) send it: not empty, within the server's length limit, a letter or
    /// underscore first, then letters, digits and the few signs the server takes in a plain name.
    /// </summary>
    public static class DatabaseNameValidator
    {
        public static bool DatabaseNameValid(string name, DatabaseTypes databaseType)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            int maxLength;
            string otherChars;
            switch (databaseType)
            {
                case DatabaseTypes.SQLServer:
                    maxLength = 128;
                    otherChars = "_@#$";
                    break;
                case DatabaseTypes.MySQL:
                    maxLength = 64;
                    otherChars = "_$";
                    break;
                case DatabaseTypes.PostgreSQL:
                    maxLength = 63;
                    otherChars = "_$";
                    break;
                default:
                    maxLength = 255;
                    otherChars = "_";
                    break;
            }

            if (name.Length > maxLength)
            {
                return false;
            }

            var first = name[0];
            if (!(char.IsLetter(first) || first == '_' || (databaseType == DatabaseTypes.SQLServer && (first == '@' || first == '#'))))
            {
                return false;
            }

            return name.All(c => char.IsLetterOrDigit(c) || otherChars.IndexOf(c) >= 0);
        }
    }
}
