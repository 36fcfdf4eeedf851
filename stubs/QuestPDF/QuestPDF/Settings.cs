// Stands in for QuestPDF.Settings: the library-wide switches the program sets once.
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class Settings
    {
        public static LicenseType? License { get; set; }
        public static bool EnableCaching { get; set; }
        public static bool EnableDebugging { get; set; }
        public static bool UseEnvironmentFonts { get; set; }
    }
}
