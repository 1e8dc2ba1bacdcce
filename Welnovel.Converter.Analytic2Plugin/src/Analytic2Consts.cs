/*
 * Holds the fixed identifiers, file mask, display name and registry key path that the plugin, its
 * presenters and the project manager share.
 */
namespace Welnovel.Converter.Analytic2Plugin
{
    public static class Analytic2Consts
    {
        public const string ID = "Analytic25";
        public const string SPECIFIC_ID = "Analytic 2.x";

        public const string EXTENSION = "*.ANP";
        public static string FRIENDLY_NAME = Properties.Resources.FRIENDLY_NAME;

        public const string REGISTRY_PROJECT_PATH =
            "Software\\Welnovel\\Analytic250\\RecordManager\\Projects\\";
    }
}
