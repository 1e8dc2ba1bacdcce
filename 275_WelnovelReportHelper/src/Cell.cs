using System;
using System.Collections.Generic;
using System.Text;

namespace Welnovel.ReportHelper
{
    /// <summary>
    /// One value of a report table or one message. Numbers are written with the rounding format Round
    /// ("F3", "G4", "E2", "R" - as is), text as it is.
    /// </summary>
    public class Cell
    {
        private const CellStyle Flags = (CellStyle)0x1FF;

        public object Value { get; set; }

        public CellStyle Style { get; set; }

        public string Round { get; set; }

        public Cell()
        {
        }

        public Cell(object value, string round = null)
        {
            Value = value;
            Round = round;
        }

        public Cell(object value, CellStyle style, string round = null)
        {
            Value = value;
            Style = style;
            Round = round;
        }

        /// <summary>
        /// The text of the cell: numbers rounded by Round, NaN as an empty text, null as an empty text.
        /// </summary>
        public string GetValue()
        {
            switch (Value)
            {
                case null:
                    return string.Empty;
                case double d:
                    return d.Round(Round);
                case float f:
                    return ((double)f).Round(Round);
                case DeltaValueRounded delta:
                    return delta.ValueString + " ± " + delta.DeltaString;
                default:
                    return Value.ToString();
            }
        }

        /// <summary>
        /// The style attribute for the HTML element of the cell, " style=\"...\"", or an empty text.
        /// </summary>
        public string GetStyle()
        {
            var css = new StringBuilder();
            foreach (var rule in GetCss(Style))
                css.Append(rule);
            return css.Length == 0 ? string.Empty : " style=\"" + css + "\"";
        }

        private static IEnumerable<string> GetCss(CellStyle style)
        {
            // The named styles above the flag bits are drawn by what their names say.
            var named = style & ~Flags;
            var name = named == CellStyle.Auto ? string.Empty : named.ToString();
            bool Has(CellStyle flag, string word) =>
                (style & flag) == flag && flag != CellStyle.Auto || name.IndexOf(word, StringComparison.Ordinal) >= 0;

            if (Has(CellStyle.Left, "Left")) yield return "text-align: left;";
            if (Has(CellStyle.Right, "Right")) yield return "text-align: right;";
            if (Has(CellStyle.Center, "Center")) yield return "text-align: center;";
            if (Has(CellStyle.Error, "Error") || name.Contains("Red") || name.Contains("Failed")) yield return "color: red;";
            if (Has(CellStyle.Warn, "Warn")) yield return "color: darkorange;";
            if (Has(CellStyle.Sum, "Bold")) yield return "font-weight: bold;";
            if (name.Contains("Italic")) yield return "font-style: italic;";
            if (name.Contains("Gray") || name.Contains("Grey")) yield return "color: gray;";
            if (Has(CellStyle.BorderTop, "BorderTop")) yield return "border-top: solid 1px black;";
            if (Has(CellStyle.BorderRight, "BorderRight")) yield return "border-right: solid 1px black;";
            if (Has(CellStyle.BorderBottom, "BorderBottom")) yield return "border-bottom: solid 1px black;";
        }

        public override string ToString() => GetValue();
    }
}
