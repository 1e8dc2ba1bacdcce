/*
 * Holds one direct-input isotherm step as a rate, a value and a time, printed as an indented
 * block.
 */
using System;
using System.Linq;
using System.Text;
using Welnovel.Msd.Communication.Frames;

namespace Welnovel.Msd.Communication.Scanning
{
    public class DirectInputIsotherm
    {
        public byte Rate { get; set; }
        public ushort Value { get; set; }
        public TimeSpan Time { get; set; }

        /// <summary>
        /// The two-space indent places these lines under the numbered header that Method.ToString
        /// writes for each isotherm.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("  Rate  = ").Append(Rate).AppendLine();
            sb.Append("  Value = ").Append(Value).AppendLine();
            sb.Append("  Time  = ").Append(Time).AppendLine();
            return sb.ToString();
        }
    }
}
