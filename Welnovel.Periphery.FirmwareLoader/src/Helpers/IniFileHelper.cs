using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Periphery.FirmwareLoader.Helpers
{
    /// <summary>
    /// Чтение и запись ключей ini-файла ([Section] Key=Value) рядом с программой.
    /// </summary>
    public class IniFileHelper
    {
        private readonly string _path;

        public IniFileHelper(string fileName)
        {
            // The path is always resolved against the application's base directory, not the
            // current directory.
            _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public string Read(string key, string section)
        {
            var lines = File.Exists(_path) ? File.ReadAllLines(_path) : new string[0];
            var index = FindKey(lines, key, section, out _);
            // A missing file, section or key gives an empty string. The value is everything after
            // the first '=', trimmed, so "a = b=c" reads as "b=c".
            return index < 0 ? string.Empty : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        public void Write(string key, string value, string section)
        {
            var lines = (File.Exists(_path) ? File.ReadAllLines(_path) : new string[0]).ToList();
            var index = FindKey(lines, key, section, out var sectionEnd);
            var line = key + "=" + value;
            // An existing key line is replaced whole, using the casing of the key passed in. A new
            // key goes after the section's last non-blank line, or into a new section appended at
            // the end of the file.
            if (index >= 0)
                lines[index] = line;
            else if (sectionEnd >= 0)
                lines.Insert(sectionEnd, line);
            else
                lines.AddRange(new[] { "[" + section + "]", line });
            File.WriteAllLines(_path, lines);
        }

        private static int FindKey(IList<string> lines, string key, string section, out int sectionEnd)
        {
            sectionEnd = -1;
            var inSection = false;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    // Only the first matching section is searched; the next header ends the
                    // search.
                    if (inSection)
                        return -1;
                    inSection = string.Equals(line.Trim('[', ']'), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                    continue;
                }
                if (!inSection)
                    continue;
                if (line.Length > 0)
                    sectionEnd = i + 1;
                var eq = line.IndexOf('=');
                // Keys and section names compare case-insensitively. A line that starts with '='
                // never matches any key.
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
