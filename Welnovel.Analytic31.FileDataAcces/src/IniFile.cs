using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Welnovel.Analytic31.FileDataAcces
{
    /// <summary>
    /// A plain .ini file: [Section] lines followed by Key=Value lines.
    /// </summary>
    internal class IniFile
    {
        /// <summary>
        /// Section and key names ignore case, so [Main] and [MAIN] merge into one section.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public void Load(string fileName)
        {
            _sections.Clear();
            Dictionary<string, string> section = null;
            // Lines before the first [Section] header and lines without '=' are skipped, so Save
            // never writes them back.
            foreach (var rawLine in File.ReadAllLines(fileName, Encoding.Default))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A bare "[]" line opens a section whose name is the empty string.
                    section = GetSection(line.Substring(1, line.Length - 2).Trim());
                    continue;
                }
                int index = line.IndexOf('=');
                if (section == null || index < 0)
                {
                    continue;
                }
                // The line splits on the first '=', so "Path=a=b" gives key Path and value "a=b".
                // A repeated key keeps its last value.
                section[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }

        /// <summary>
        /// The file is rebuilt from the dictionaries alone, so comments and skipped lines are lost.
        /// </summary>
        public void Save(string fileName)
        {
            var builder = new StringBuilder();
            foreach (var section in _sections)
            {
                builder.AppendLine("[" + section.Key + "]");
                foreach (var pair in section.Value)
                {
                    builder.AppendLine(pair.Key + "=" + pair.Value);
                }
            }
            File.WriteAllText(fileName, builder.ToString(), Encoding.Default);
        }

        public int GetInt(string section, string key, int defaultValue)
        {
            Dictionary<string, string> values;
            string value;
            int result;
            // A missing section, a missing key or a value that is not an invariant-culture integer
            // all give defaultValue.
            if (_sections.TryGetValue(section, out values) && values.TryGetValue(key, out value) &&
                int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public void SetInt(string section, string key, int value)
        {
            GetSection(section)[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        private Dictionary<string, string> GetSection(string name)
        {
            Dictionary<string, string> section;
            if (!_sections.TryGetValue(name, out section))
            {
                section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                _sections[name] = section;
            }
            return section;
        }
    }
}
