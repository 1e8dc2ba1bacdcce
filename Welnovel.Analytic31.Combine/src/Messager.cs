/*
 * Collects report text for several message categories, each in its own StringBuilder, to be read
 * back through CurMessage. Messagers creates the categories in a fixed order, and its named
 * properties read them back by position, so the Add calls and the indexes must stay in step. Each
 * AddMessage writes a prefix and a list joined by Formatter, then either a period or a period plus
 * trailing text, and ends the line. The Flush methods do this only for a non-empty list and then
 * clear that list, so the caller can refill it.
 */
using System.Collections;
using System.Collections.Generic;using System.Reflection;
using System.Linq;
using System.Text;
namespace Welnovel.Analytic31.Combine.Calculations
{
    internal class Messagers : List<Messager>
    {
        internal Messager CommonMessager { get { return this[0]; } }
        internal Messager MeterMessager { get { return this[1]; } }
        internal Messager FactorMessager { get { return this[2]; } }
        internal Messager RelFactorMessager { get { return this[3]; } }
        internal Messager ConcentrationAndUncertaintyMessager { get { return this[4]; } }
        internal Messager SeveralAnalysisMessager { get { return this[5]; } }
        internal Messager ConcentrationMismatchMessager { get { return this[6]; } }

        internal Messagers()
        {
            Add(new Messager("CommonMessages", Properties.Resources.Gost54484CommonMessages, true));
            Add(new Messager("MeterMessages", Properties.Resources.Gost54484MetrologyMessages));
            Add(new Messager("FactorMessages", Properties.Resources.Gost54484CheckCalibrationMessages));
            Add(new Messager("RelFactorMessages", Properties.Resources.Gost54484CheckRefCoeffsMessages));
            Add(new Messager("ConcentrationAndUncertaintyMessages", Properties.Resources.Gost54484CalcConcUncertMessages));
            Add(new Messager("SeveralAnalysisMessages", Properties.Resources.Gost54484ResultAcceptabilityMessages));
            Add(new Messager("ConcentrationMismatchMessages", Properties.Resources.Gost54484CheckingCorrectnessMessages));
        }
    }

    internal class Messager
    {
        private readonly StringBuilder _builder;
        /// <summary>
        /// Shared by all instances and reset to ", " by each constructor, so it holds that value
        /// once any Messager exists.
        /// </summary>
        public static string DefaultDelimiter { get; private set; }
        internal string CurMessage
        {
            get
            {
                // Drops a single trailing CRLF left by the last AppendLine; text of exactly two
                // characters, such as a lone blank line, comes back unchanged because the length
                // must exceed 2.
                return _builder.Length > 2 && _builder[_builder.Length - 1] == '\n' && _builder[_builder.Length - 2] == '\r' ?
                        _builder.ToString(0, _builder.Length - 2) : _builder.ToString();
            }
        }
        internal string Description { get; private set; }
        internal string Name { get; private set; }

        internal Messager(string name, string description, bool common = false)
        {
            Name = name;
            Description = description;
            _builder = new StringBuilder();
            DefaultDelimiter = ", ";
        }

        internal void AddMessage(string beforeString, string afterString, IEnumerable<Chromatogram.Model.Peak> peaksOnException)
        {
            _builder.Append(beforeString);
            // Joins peak names: peaks A and B with prefix "X: " and no trailing text give "X: A,
            // B." followed by a line break.
            _builder.Append(Formatter.Format(peaksOnException, DefaultDelimiter, p => p.Name));
            if (string.IsNullOrEmpty(afterString)) _builder.AppendLine(".");
            else
            {
                // With trailing text, the output is the list, then ". ", then that text, as in "X:
                // A, B. Y".
                _builder.Append(". ");
                _builder.AppendLine(afterString);
            }
        }

        internal void AddMessage(string beforeString, string afterString, IEnumerable<string> peaksOnException)
        {
            _builder.Append(beforeString);
            // A null converter appends the strings themselves.
            _builder.Append(Formatter.Format(peaksOnException, DefaultDelimiter, null));
            if (string.IsNullOrEmpty(afterString)) _builder.AppendLine(".");
            else
            {
                _builder.Append(". ");
                _builder.AppendLine(afterString);
            }
        }

        internal void AddMessage(string str)
        {
            _builder.AppendLine(str);
        }

        public bool FlushStringList(List<string> peaksOnException, string beforeString)
        {
            // An empty list adds nothing and returns false, leaving the builder untouched.
            if (peaksOnException.Count > 0)
            {
                AddMessage(beforeString, "", peaksOnException);
                // Clearing the caller's list lets it be filled again for the next message.
                peaksOnException.Clear();
                return true;
            }
            return false;
        }

        public bool FlushStringList(List<string> peaksOnException, string beforeString, string afterString)
        {
            if (peaksOnException.Count > 0)
            {
                AddMessage(beforeString, afterString, peaksOnException);
                peaksOnException.Clear();
                return true;
            }
            return false;
        }

        public void FlushStringPairList(List<string> peaksOnException, string beforeString)
        {
            if (peaksOnException.Count > 0)
            {
                AddPairedMessage(beforeString, "", peaksOnException);
                peaksOnException.Clear();
            }
        }

        private void AddPairedMessage(string beforeString, string afterString, IEnumerable<string> peaksOnException)
        {
            _builder.Append(beforeString);
            // Pairs consecutive strings: A, B, C, D become "A - B, C - D", and an odd last item
            // stands alone, so A, B, C gives "A - B, C".
            _builder.Append(Formatter.PairFormat(peaksOnException, " - ", DefaultDelimiter, null, false, false));
            if (string.IsNullOrEmpty(afterString)) _builder.AppendLine(".");
            else
            {
                _builder.Append(". ");
                _builder.AppendLine(afterString);
            }
        }

        public void AddMessage(string beforeString, string afterString, string str)
        {
            _builder.Append(beforeString);
            _builder.Append(str);
            if (string.IsNullOrEmpty(afterString)) _builder.AppendLine(".");
            else
            {
                _builder.Append(". ");
                _builder.AppendLine(afterString);
            }
        }
    }
}
