/*
 * Maps program addresses to text labels and keeps them as "address|label" lines, either in a
 * StringBuilder or in an ASCII file. Subclasses extend the format through two hooks. The
 * SaveToFile(StreamWriter) hook writes extra lines before the address lines, and ProcessLine
 * claims lines before they are parsed as addresses.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class DebugInfo
    {
        public const string Main = @"Main";

        private Dictionary<ushort, string> AddrDic { get; set; }

        public DebugInfo()
        {
            AddrDic = new Dictionary<ushort, string>();
        }

        [Localizable(false)]
        public string this[ushort key]
        {
            // A missing address reads as an empty string and a known one comes back wrapped in
            // angle brackets. Setting an existing address overwrites its label.
            get { return AddrDic.ContainsKey(key) ? $"<{AddrDic[key]}>" : string.Empty;}
            set
            {
                if (AddrDic.ContainsKey(key))
                    AddrDic[key] = value;
                else
                    AddrDic.Add(key, value);
            }
        }

        /// <summary>
        /// Gives the lowest labelled address, or 0 when there are no labels.
        /// </summary>
        public ushort CodeAddr => AddrDic.Any() ? AddrDic.Min(a => a.Key) : (ushort) 0;

        public void Clear()
        {
            AddrDic.Clear();
        }

        protected virtual void SaveToFile(StreamWriter writer)
        {
        }

        /// <summary>
        /// Returns true when the line has been consumed, so address parsing skips it. The base
        /// class consumes no lines.
        /// </summary>
        protected virtual bool ProcessLine(string line)
        {
            return false;
        }

        /// <summary>
        /// Writes only the address lines. The file hook is not called here, so subclasses override
        /// this method to add their own lines.
        /// </summary>
        [Localizable(false)]
        public virtual void SaveTo(StringBuilder sb)
        {
            foreach (var pair in AddrDic)
            {
                sb.AppendLine($@"{pair.Key}|{pair.Value}");
            }
        }

        /// <summary>
        /// Merges into the existing labels, because nothing is cleared first. Lines that do not
        /// split into exactly two parts on '|', or whose first part is not a ushort, are skipped,
        /// so a label that contains '|' is lost on reload.
        /// </summary>
        [Localizable(false)]
        public virtual void LoadFrom(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            var items = value.Split('\n');
            foreach (var _item in items)
            {
                var item = _item.Replace("\r", "");
                if (ProcessLine(item))
                    continue;
                var strs = item.Split('|');
                ushort addr;
                if (strs.Count() != 2 || !ushort.TryParse(strs[0], out addr))
                    continue;
                this[addr] = strs[1];
            }
        }

        [Localizable(false)]
        public void SaveToFile(string fileName)
        {
            using (var sw = new StreamWriter(fileName.GetFullFileName(), false, Encoding.ASCII))
            {
                SaveToFile(sw);
                foreach (var d in AddrDic)
                    sw.WriteLine(@"{0}|{1}", d.Key, d.Value);
            }
        }

        /// <summary>
        /// Clears the address map first, and a missing file leaves it empty. The lines are then
        /// parsed in the same way as in LoadFrom.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            Clear();
            var name = fileName.GetFullFileName();
            if (!File.Exists(name))
                return;
            using (StreamReader sr = new StreamReader(name, Encoding.ASCII))
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    if (ProcessLine(line))
                        continue;
                    var strs = line.Split('|');
                    ushort addr;
                    if (strs.Count() != 2 || !ushort.TryParse(strs[0], out addr))
                        continue;
                    this[addr] = strs[1];
                }
            }
        }
    }
}
