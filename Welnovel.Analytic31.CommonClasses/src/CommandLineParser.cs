/*
 * Splits the process arguments into a key-to-value dictionary. The first argument is stored as the
 * executable path, /name becomes a flag with value 1, name=value becomes a pair, and anything else
 * goes under the default key given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
    public class CommandLineParser
    {
        #region consts
        /// <summary>
        /// Строка с именем exe-fajla
        /// </summary>
        public const string ExeName = @"\*exename";
        #endregion
        #region fields
        /// <summary>
        /// The dictionary is static, so every instance shares and rewrites the same entries; a
        /// later duplicate key overwrites an earlier one.
        /// </summary>
        static readonly Dictionary<string, string> CommandLineParams = new Dictionary<string, string>();
        readonly private string _defKey;
        #endregion

        #region ctor
        public CommandLineParser(string defKey)
        {
            _defKey = defKey;
            string[] s = Environment.GetCommandLineArgs();
            for (int i = 0; i < s.Count(); i++)
            {
                if (i == 0)
                {
                    CommandLineParams[ExeName] = s[i];
                    continue;
                }
                int index = s[i].IndexOf("/", StringComparison.Ordinal);
                if (index == 0)
                {
                    // Only the leading slash is removed, so /a=b is stored as key a=b with value
                    // 1.
                    AddToDic(s[i].Substring(index + 1), "1");
                    continue;
                }
                int idxEqual = s[i].IndexOf("=", StringComparison.Ordinal);
                // Because the test is idxEqual > 0, an argument starting with = goes to the
                // default key.
                if (idxEqual > 0)
                {
                    AddToDic(s[i].Substring(0, idxEqual), s[i].Substring(idxEqual + 1));
                    continue;
                }
                if (_defKey != null)
                    AddToDic(_defKey, s[i]);
            }
        }
        #endregion

        #region static helpers
        private static void AddToDic(string key, string value)
        {
            // Keys are stored in lower case, and the indexer lowers its key too; values keep their
            // case.
            key = key.ToLowerInvariant();
            CommandLineParams[key] = value;
        }

        public string this[string key]
        {
            get
            {
                if (!CommandLineParams.ContainsKey(key.ToLowerInvariant()))
                    return null;
                return CommandLineParams[key.ToLowerInvariant()];
            }
        }
        #endregion
    }
}
