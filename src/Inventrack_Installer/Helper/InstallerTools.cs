/*
 * Gives the local time as a 24-hour "yyyy-MM-dd HH:mm:ss" stamp, and reads the installer
 * assembly's version once when the type is first used.
 */
namespace Inventrack_Installer.Helper {
    internal static class DateTimeTools {
        public static string GetCurrentDateTimeString() {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    internal static class UtilityTools {
        public static readonly Version InstallerVersion = typeof(UtilityTools).Assembly.GetName().Version;
    }
}
