/*
 * Turns command-line arguments into a case-insensitive set of switches: the constructor stores the
 * array and parses it at once, and the indexer looks names up afterwards.
 */
using System;
using System.Collections.Generic;

namespace ModBusService.Helpers
{
    internal class CommandLineHelper
    {
        private readonly string[] _args;
        private readonly Dictionary<string, string> _commandLineParams = new Dictionary<string, string>();
        internal const string DebugLogKey = "log";
        internal const string ProfileKey = "profile";
        internal CommandLineHelper(string[] args)
        {
            _args = args;
            Parse();
        }
        internal string this[string key]
        {
            get
            {
                // A null or empty key returns null without a lookup.
                if (string.IsNullOrEmpty(key))
                {
                    return null;
                }
                string result;
                _commandLineParams.TryGetValue(key.ToLower(), out result);
                return result;
            }
        }
        private void Parse()
        {
            foreach (string s in _args)
            {
                // Only arguments that start with a slash count, so "/Log" is stored under "log"
                // with the value "Exists" and every other argument is ignored.
                if (s.IndexOf("/", StringComparison.Ordinal) == 0)
                {
                    _commandLineParams[s.Substring(1).ToLower()] = "Exists";
                }
            }
        }
    }
}
