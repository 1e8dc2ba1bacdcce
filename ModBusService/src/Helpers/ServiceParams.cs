/*
 * Holds the service's parsed switches in static state. Setting Args replaces the parser; before
 * that, an empty argument list makes both properties report nothing.
 */
namespace ModBusService.Helpers
{
    public static class ServiceParams
    {
        private static CommandLineHelper _helper = new CommandLineHelper(new string[0]);
        public static string[] Args
        {
            set { _helper = new CommandLineHelper(value); }
        }
        public static bool IsDebugLogActive
        {
            get { return !string.IsNullOrEmpty(_helper[CommandLineHelper.DebugLogKey]); }
        }
        public static string InitialProfile
        {
            get { return _helper[CommandLineHelper.ProfileKey]; }
        }
    }
}
