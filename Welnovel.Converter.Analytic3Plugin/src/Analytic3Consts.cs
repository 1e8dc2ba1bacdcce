/*
 * Holds the plugin's identifier strings, file mask and localized friendly name, which the
 * converter plugin reads for Name, Id, Extension and FriendlyName.
 */
using Welnovel.Converter.Analytic3Plugin.Properties;

namespace Welnovel.Converter.Analytic3Plugin {
  public static class Analytic3Consts {
    public const string ID = "Analytic30";
    public const string SPECIFIC_ID = "Analytic 3.x";
    public const string EXTENSION = "*.chrx";
    public const string METHOD_EXTENSION = "*.chrx";

    public const string MAIN_COMPONENT_EXTRA = "MainComponent";

    public static string FRIENDLY_NAME = Resources.FRIENDLY_NAME;
  }
}
