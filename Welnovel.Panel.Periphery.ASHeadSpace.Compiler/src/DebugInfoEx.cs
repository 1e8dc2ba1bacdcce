/*
 * Extends DebugInfo with a list of vial numbers. The list is kept as a single "#Vials=" line with
 * the numbers separated by '|', alongside the address lines. The compiler fills this list in
 * InitMemory.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class DebugInfoEx : DebugInfo
    {
        const string VialsTag = @"#Vials=";
        public List<int> Vials { get; private set;}

        /// <summary>
        /// A tag line replaces the whole list and skips any part that is not an integer, so
        /// "#Vials=3|5|x" gives [3, 5]. Returning true keeps the base class from parsing the line
        /// as an address.
        /// </summary>
        protected override bool ProcessLine(string line)
        {
            if (!line.StartsWith(VialsTag))
                return false;
            var str=line.Substring(VialsTag.Length,line.Length-VialsTag.Length);
            Vials.Clear();
            foreach (var s in str.Split('|'))
            {
                int i;
                if(int.TryParse(s, out i))
                    Vials.Add(i);
            }
            return true;
        }

        [Localizable(false)]
        private string VialToString()
        {
            var sb = new StringBuilder();
            sb.Append(VialsTag);
            foreach (var v in Vials)
               sb.Append($@"{v}|");
            // Drops the trailing '|', so [3, 5] gives "#Vials=3|5". An empty list gives an empty
            // string without the tag.
            return Vials.Any() ? sb.ToString(0, sb.Length - 1) : string.Empty;
        }

        protected override void SaveToFile(StreamWriter writer)
        {
            var str = VialToString();
            // Writes the line only when at least one vial is stored.
            if(Vials.Any())
                writer.WriteLine(str);
        }

        public DebugInfoEx()
        {
            Vials = new List<int>();
        }

        public override void SaveTo(StringBuilder sb)
        {
            base.SaveTo(sb);
            // Unlike the file save, this appends a line even for an empty list, in which case the
            // line is empty.
            sb.AppendLine(VialToString());
        }
    }
}
