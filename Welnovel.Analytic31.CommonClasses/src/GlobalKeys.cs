/*
 * Constant key strings for settings file names; each value equals its constant's name.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public static class GlobalKeys
    {
        public const string GlobalSettingsFileName = "GlobalSettingsFileName";
        public const string ProjectSettingsFileName = "ProjectSettingsFileName";
    }
}
