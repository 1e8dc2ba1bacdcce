/*
 * Parses the process command line once, in the static constructor, into a dictionary with
 * lowercased keys, and exposes each known option as a static property. Each getter finds its own
 * name by reflection on the current method, so the property name is the option name, and renaming
 * a property changes the argument it accepts. String properties return the raw value, int
 * properties parse it, and bool properties report only whether the option is present. GetHelp
 * lists every public static property together with its summary text.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using System.Text;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    public static class CommandLine
    {
        /// <summary>
        /// The static constructor runs before any member is first used, so Params is filled before
        /// any getter reads it.
        /// </summary>
        static CommandLine()
        {
            Params = new Dictionary<string, string>();
            FillParams();
        }

        private static readonly Dictionary<string, string> Params;

        private static void FillParams()
        {
            // Skip(1) drops the first element, which GetCommandLineArgs fills with the executable
            // path.
            var args = Environment.GetCommandLineArgs().Skip(1);
            foreach (var arg in args)
            {
                // "/Name" is a flag. Its lowercased name is stored with a marker value so that
                // bool getters see it as present; for example "/Expert" becomes key "expert".
                if (arg.IndexOf("/", StringComparison.Ordinal) == 0)
                {
                    Params[arg.Substring(1).ToLower()] = "Exists";
                    continue;
                }

                // "Name=Value" splits at the first '=' only, so "DataPath=C:\a=b" gives key
                // "datapath" and value "C:\a=b". Requiring index > 0 rejects an empty name,
                // arguments with neither '/' nor '=' are ignored, and a repeated key keeps its
                // last value.
                var index = arg.IndexOf("=", StringComparison.Ordinal);
                if (index > 0)
                {
                    Params[arg.Substring(0, index).ToLower()] = arg.Substring(index + 1).Replace("\"", "");
                }
            }
        }

        private static string GetParam(string key)
        {
            string value;
            // Lowercases the lookup key so an option matches whatever case it was typed in. An
            // absent option gives null.
            return Params.TryGetValue(key.ToLower(), out value) ? value : null;
        }

        private static string GetParam(MethodBase method)
        {
            // A getter's method name is "get_" followed by the property name, so dropping four
            // characters turns get_Profile into "Profile", which is then lowercased for the
            // lookup.
            return GetParam(method.Name.Substring(4));
        }
        public static string Profile { get { return GetParam(MethodInfo.GetCurrentMethod()); } }

        /// <summary>
        /// Bool options are true when given in either form, "/Eng" or "Eng=anything", and false
        /// only when absent.
        /// </summary>
        public static bool Eng { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }

        public static bool Rus { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }

        public static bool Chn { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }

        public static bool Update { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool Mobile { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool NoLogin { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool Expert { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string HC { get { return GetParam(MethodInfo.GetCurrentMethod());  } }
        public static bool ForceClose { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool GodMode { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string LogSuffix { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool R { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string TaskManagers { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string Scheduler { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool Restart { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool Search { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool Settings { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool MnemoSchema { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string DataPath { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool PPM { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool DiagnosticLog { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string data_dir { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string TempData_dir { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        /// <summary>
        /// Returns -1 when the option is absent or not an integer. This includes "/Port", whose
        /// marker value does not parse.
        /// </summary>
        public static int Port
        {
            get
            {
                var param = GetParam(MethodInfo.GetCurrentMethod());
                int port;
                return Int32.TryParse(param, out port) ? port : -1;
            }
        }
        public static string HostIp { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool Main { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool Local { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string ProfileId { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string PortRange { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string DefaultProfileIp { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string LogFolder { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string Culture { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool Remote { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string RemoteAddress { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static int RemotePort { get { var param = GetParam(MethodInfo.GetCurrentMethod());
            int port; return Int32.TryParse(param, out port) ? port : -1; } }
        public static string pnl_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string db_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string report_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string auth_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string msg_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string anl_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool modbus { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool Raspberry { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool LogFile { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool StandAlone { get { return GetParam(MethodInfo.GetCurrentMethod()) != null || nginxip == "127.0.0.1"; } }
        public static string nginxip { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool StandAloneChild { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static int proxy_port { get { var param = GetParam(MethodInfo.GetCurrentMethod());int port; return Int32.TryParse(param, out port) ? port : -1; } }
        public static string proxy_target { get { return GetParam(MethodInfo.GetCurrentMethod()); }}
        public static string UserId { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool Super { get { return GetParam(MethodInfo.GetCurrentMethod()) != null || nginxip == "0.0.0.0"; } }
        public static bool PowerMonitor { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string loki_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static string log_url { get { return GetParam(MethodInfo.GetCurrentMethod()); } }
        public static bool UnCloseable { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static string Token { get { return GetParam(MethodInfo.GetCurrentMethod()); } }

        public static bool Help { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }
        public static bool ForceLog { get { return GetParam(MethodInfo.GetCurrentMethod()) != null; } }

        public static string GetHelp()
        {
            // The class is static, so this yields its public static properties, sorted by name to
            // give a stable help listing.
            var allParams = typeof(CommandLine).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance)
                .OrderBy(p => p.Name).ToArray();

            var str = new StringBuilder();
            // The longest property name sets the column width for the dash separator.
            var len = allParams.Select(p => p.Name.Length).Max();
            foreach (var info in allParams)
            {
                // Pads each name with spaces to the common width; with a width of 16, "R" gets 15
                // spaces. The text from GetSummary follows in quotes.
                str.AppendLine(info.Name + new string(Enumerable.Repeat(' ',len - info.Name.Length).ToArray()) + 
                    " - \"" +(info.GetSummary()) + "\"");
            }
            return str.ToString();
        }
    }
}
