/*
 * Parses the process command line once, on first access, into a dictionary and offers typed
 * lookups on it. An argument that starts with / or - becomes a lowercase switch key, with an
 * optional value after = or :. Every other argument is stored under its position among the
 * non-switch arguments, as "0", "1" and so on. Lookups lowercase the key, so matching ignores
 * case. Typed reads return the given default when the key is missing or its value does not
 * convert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    public static class CommandLineParser
    {
        private static readonly Char[] SwitchSeparators = { '/', '-' };
        private static readonly Char[] KeyValueSeparators = { '=', ':' };
        /// <summary>
        /// Skip(1) drops the first element, which GetCommandLineArgs fills with the program name.
        /// </summary>
        private static readonly Lazy<Dictionary<String, String>> Args = new Lazy<Dictionary<String, String>>(() => Parse(Environment.GetCommandLineArgs().Skip(1)));

        private static Dictionary<String, String> Parse(IEnumerable<String> args)
        {
            var dic = new Dictionary<String, String>();
            var pos = 0;
            foreach (var arg in args)
            {
                // An argument that does not start with a switch character, including an empty one
                // (index -1) or "a/b" (index 1), is treated as positional.
                if (arg.IndexOfAny(SwitchSeparators) != 0)
                {
                    dic.Add(pos.ToString(), arg);
                    pos += 1;
                }
                else
                {
                    var separatorPos = arg.IndexOfAny(KeyValueSeparators);
                    // A key is the text between the prefix and the first "=" or ":"; "/Mode:fast"
                    // gives mode=fast. A repeated key keeps the last value.
                    if (separatorPos > 0)
                    {
                        dic[arg.Substring(1, separatorPos - 1).ToLowerInvariant()] = arg.Substring(separatorPos + 1);
                    }
                    else
                    {
                        // A bare switch such as "/v" is stored with an empty value, so HasKey
                        // finds it and GetValue returns an empty string.
                        dic[arg.Substring(1).ToLowerInvariant()] = String.Empty;
                    }
                }
            }

            return dic;
        }

        private static String GetValue(String key)
        {
            String val;
            if (Args.Value.TryGetValue((key ?? String.Empty).ToLowerInvariant(), out val))
            {
                return val;
            }

            return null;
        }

        public static T GetValue<T>(String key, T defaultValue)
        {
            try
            {
                var val = GetValue(key);
                if (val == null)
                {
                    return defaultValue;
                }

                if(typeof(T).IsEnum)
                {
                    // Enum names are matched ignoring case. A value that fails to parse or
                    // convert, such as "abc" for an int, is caught and the default is returned.
                    return (T)Enum.Parse(typeof(T), val, true);
                }
                return (T)Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultValue;
            }
        }

        public static T GetValue<T>(Int32 pos, T defaultValue)
        {
            // Looks up the position's string form, so pos 0 reads the first non-switch argument.
            return GetValue(pos.ToString(), defaultValue);
        }

        public static Boolean HasKey(String key)
        {
            return Args.Value.ContainsKey((key ?? String.Empty).ToLowerInvariant());
        }

        public static Boolean HasPos(Int32 pos)
        {
            return HasKey(pos.ToString());
        }

        public static String Format(String key, String value = null)
        {
            // Builds an argument in the form Parse reads back, so Format("Mode","fast") gives
            // "/Mode=fast".
            var r = String.Concat(SwitchSeparators[0], key);
            if (value != null)
            {
                r = String.Concat(r, KeyValueSeparators[0], value);
            }
            return r;
        }

        /// <summary>
        /// Keys are lowercased on lookup, so /HELP and -usage also match.
        /// </summary>
        public static Boolean HasHelpKey { get { return HasKey("?") || HasKey("Help") || HasKey("Usage"); } }

        public static Boolean IsEmpty { get { return Args.Value.Count <= 0; } }
    }
}
