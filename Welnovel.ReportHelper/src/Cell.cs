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

        /// <summary>
        /// The rounding format under its other name.
        /// </summary>
        public string Format
        {
            get => Round;
            set => Round = value;
        }

        /// <summary>
        /// "L", "R" or "C": the alignment of the text.
        /// </summary>
        public string Align { get; set; }

        /// <summary>
        /// When set, the text shown instead of the formatted value.
        /// </summary>
        public string ValueString { get; set; }

        /// <summary>
        /// For a DeltaValueRounded value: show the value with its delta.
        /// </summary>
        public bool IsNeedDelta { get; set; }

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

        public Cell(object value, bool isNeedDelta, CellStyle style = CellStyle.Auto)
        {
            Value = value;
            IsNeedDelta = isNeedDelta;
            Style = style;
        }

        public Cell(object value, CellAlign align)
        {
            Value = value;
            Align = align == CellAlign.Right ? "R" : align == CellAlign.Center ? "C" : "L";
        }

        /// <summary>
        /// Text cells are shown as they are.
        /// </summary>
        public Cell(object value, CellType type)
        {
            Value = value;
            Round = "R";
        }

        /// <summary>
        /// The text of the cell: numbers rounded by Round, NaN as an empty text, null as an empty text.
        /// </summary>
        public string GetValue()
        {
            if (ValueString != null)
                return ValueString;
            switch (Value)
            {
                case null:
                    return string.Empty;
                case double d:
                    return d.Round(Round);
                case float f:
                    return ((double)f).Round(Round);
                case DeltaValueRounded delta:
                    return IsNeedDelta && !double.IsNaN(delta.Delta) ? delta.ValueString + " ± " + delta.DeltaString : delta.ValueString;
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
            foreach (var rule in GetCss(Style | (Align == "R" ? CellStyle.Right : Align == "C" ? CellStyle.Center : Align == "L" ? CellStyle.Left : CellStyle.Auto)))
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

    public enum CellAlign
    {
        Left,
        Right,
        Center
    }

    public enum CellType
    {
        Txt
    }
}
