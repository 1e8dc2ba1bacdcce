/*
 * Reads the process command line once, at construction, into a lowercased key table. Each argument
 * after the executable path is either a /flag, stored with the value "Exists", or key=value,
 * stored with quotes removed; anything else is ignored. Example: /ANL project="A B" gives
 * anl=Exists and project=A B.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    class CommandLineHelper
    {
        internal const string IsAnalysisStartKey = "anl";
        internal const string ProjectKey = "project";
        internal const string InjectionIdKey = "chromatogram";

        private readonly Dictionary<string, string> _commandLineParams = new Dictionary<string, string>();

        internal CommandLineHelper()
        {
            Parse();
        }

        /// <summary>
        /// Returns null for a key that was not given; lookups are not lowercased, so pass lowercase
        /// keys like the constants.
        /// </summary>
        internal string this[string key]
        {
            get
            {
                string val;
                _commandLineParams.TryGetValue(key, out val);
                return val;
            }
        }

        private void Parse()
        {
            var commandParams = Environment.GetCommandLineArgs();
            foreach (var s in commandParams.Skip(1))
            {
                if (s.IndexOf("/", StringComparison.Ordinal) == 0)
                    _commandLineParams[s.Substring(1).ToLower()] = "Exists";
                else
                {
                    var i = s.IndexOf("=", StringComparison.Ordinal);
                    // Requires a non-empty name before "="; a repeated key keeps its last value.
                    if( i > 0)
                        _commandLineParams[s.Substring(0, i).ToLower()] = s.Substring(i + 1).Replace("\"", "");
                }
            }
        }
    }
}
