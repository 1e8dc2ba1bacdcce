/*
 * Parses the process's command-line arguments once, on first query, into a dictionary of switches
 * and positional values, then answers typed lookups against it. Switches start with / or - and may
 * carry a value after = or :, and other arguments are stored under their ordinal as a string key.
 * Lookups lower-case the key, and typed reads fall back to the caller's default when a value is
 * missing or will not convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Welnovel.LogViewer.Helpers
{
    public static class CommandLineParser
    {
        private static readonly char[] SwitchSeparators = new char[] { '/', '-' };
        private static readonly char[] KeyValueSeparators = new char[] { '=', ':' };

        /// <summary>
        /// Skip(1) drops the executable path that GetCommandLineArgs puts first.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string>> Args =
            new Lazy<Dictionary<string, string>>(() =>
                Parse(Environment.GetCommandLineArgs().Skip(1))
            );

        private static Dictionary<string, string> Parse(IEnumerable<string> args)
        {
            var parsedArgs = new Dictionary<string, string>();
            var argumentNumber = 0;

            foreach (var arg in args)
            {
                // Only a leading / or - marks a switch, so -5 is read as a switch named 5.
                if (arg.IndexOfAny(SwitchSeparators) == 0)
                {
                    // The first = or : splits key from value, so /file:C:\a.log gives key file and
                    // value C:\a.log.
                    var indexOfKeyValueSeparator = arg.IndexOfAny(KeyValueSeparators);
                    if (indexOfKeyValueSeparator > 0)
                    {
                        // Keys are lower-cased so lookups ignore case. A repeated switch keeps
                        // the last value given.
                        parsedArgs[arg.Substring(1, indexOfKeyValueSeparator - 1).ToLowerInvariant()] = arg.Substring(indexOfKeyValueSeparator + 1);
                    }
                    else
                    {
                        // A bare switch is stored with an empty value, which HasKey finds but
                        // GetValue<bool> cannot convert, so it returns the default.
                        parsedArgs[arg.Substring(1).ToLowerInvariant()] = string.Empty;
                    }
                }
                else
                {
                    // Positional arguments are numbered only among themselves: in a.log /v b.log,
                    // a.log is 0 and b.log is 1.
                    parsedArgs.Add(argumentNumber.ToString(), arg);
                    argumentNumber++;
                }
            }

            return parsedArgs;
        }

        private static string GetValue(string key)
        {
            string value;
            // An absent key gives null, which the typed overload turns into the default.
            return !Args.Value.TryGetValue((key ?? string.Empty).ToLowerInvariant(), out value) ? null : value;
        }

        public static T GetValue<T>(string key, T defaultValue)
        {
            try
            {
                var text = GetValue(key);
                if (text == null) return defaultValue;
                if (typeof(T).IsEnum)
                {
                    // Enum names match regardless of case.
                    return (T)Enum.Parse(typeof(T), text, true);
                }
                else
                {
                    return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                // Any parse or conversion failure yields the default instead of an exception.
                return defaultValue;
            }
        }

        public static T GetValue<T>(int pos, T defaultValue)
        {
            return GetValue<T>(pos.ToString(), defaultValue);
        }

        public static bool HasKey(string key)
        {
            return Args.Value.ContainsKey((key ?? string.Empty).ToLowerInvariant());
        }

        public static bool HasPos(int pos)
        {
            return HasKey(pos.ToString());
        }

        public static string Format(string key, string value = null)
        {
            // Builds the switch form with / and =, e.g. key level and value Warn give /level=Warn.
            var result = SwitchSeparators[0] + key;
            if (value != null)
                result += KeyValueSeparators[0] + value;
            return result;
        }

        public static bool HasHelpKey
        {
            get
            {
                // Keys are lower-cased at lookup, so /help, -HELP and /? all count.
                return HasKey("?") || HasKey("Help") || HasKey("Usage");
            }
        }

        public static bool IsEmpty
        {
            get
            {
                // True only when no arguments at all were given, positional ones included.
                return Args.Value.Count <= 0;
            }
        }
    }
}
