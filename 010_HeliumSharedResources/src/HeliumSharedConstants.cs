/*
 * Holds fixed web links and the application identity. NameWithVersion joins Name and MainVersion,
 * which gives "Helium 18" with the values here, and the folder helpers use it as a path segment.
 */
namespace Helium.SharedResources;

public class HeliumSharedConstants {

    public const string WEBPAGE_URL = "https://www.vendor.example/";
    public const string READ_MORE_URL = "https://www.vendor.example/helium";
    public const string PURCHASE_URL = "https://www.vendor.example/bundle";
    public const string HELP_URL = "https://help.vendor.example";
    public const string FORUMS_URL = "https://help.vendor.example/discussions";
    public const string HELP_ROOT_URL = "https://help.vendor.example/solution/categories";

    public static class Application {
        public static int MainVersion {
            get {
                return 18;
            }
        }

        public static string Name {
            get {
                return "Helium";
            }
        }

        /// <summary>
        /// Changing MainVersion moves every versioned folder path to a new directory.
        /// </summary>
        public static string NameWithVersion {
            get {
                return $"{Name} {MainVersion}";
            }
        }
    }
}
