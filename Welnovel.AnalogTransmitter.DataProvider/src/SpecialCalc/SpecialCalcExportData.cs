/*
 * Defines the report model read from the special calc file: reports hold tables, and tables hold
 * parameters. The Table and ExportData back references and each parameter's Path are not part of
 * the data itself; SpecialCalcWrapper fills them after loading. HeaderLayout turns four free-text
 * blocks with inline markers into an HTML header that fills in the analyst name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    [Serializable]
    public class ExportData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<ExportDataTable> Tables { get; set; }
    }

    [Serializable]
    public class ExportDataTable
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Back reference to the owning report, which SpecialCalcWrapper sets after loading; the
        /// selector tree uses it to find the top-level node.
        /// </summary>
        public ExportData ExportData { get; set; }

        public List<ExportParam> Params { get; set; }

        /// <summary>
        /// Maps a cell value to three states: null for empty or "*", true only for the three exact
        /// "acceptable" spellings, and false for anything else (e.g. "acceptable" in lower case
        /// gives false, because the comparison is exact).
        /// </summary>
        private bool? ConvertAcceptability(string value)
        {
            if (string.IsNullOrEmpty(value) || value == "*")
                return null;
            return value == "Приемлемо" || value == "Acceptable" || value == "可以接受";
        }
    }

    [Serializable]
    public class ExportParam
    {
        public string Key { get; set; }
        /// <summary>
        /// Joins Name and Key with a space, e.g. Name "Temp", Key "Max" gives "Temp Max"; a null
        /// Name gives " Max". This is the third segment that path lookups compare against.
        /// </summary>
        public string Id => Name + " " + Key;

        public string Name { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Set by SpecialCalcWrapper as "reportId; tableId; paramId"; the value selector stores
        /// this string as its selection.
        /// </summary>
        public string Path { get; set; }

        public ExportDataTable Table { get; set; }

        public ExportParam()
        {
        }

        public ExportParam(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public ExportParam(string key, object value, string name)
        {
            Key = key;
            Value = value;
            Name = name;
        }
    }


    public class OutputFileSettings
    {
        public string PathTarget { get; set; }
        public string PathTemplate { get; set; }
        public int PageWidth { get; set; }
        public bool IsPortrait { get; set; }
        public bool IsNeedOpen { get; set; }
    }

    /// <summary>
    /// Each setter raises PropertyChanged with its own property name, so a bound editor refreshes
    /// as the text is edited.
    /// </summary>
    public class HeaderLayout : INotifyPropertyChanged
    {
        string _header;
        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        string _left;
        public string Left
        {
            get { return _left; }
            set
            {
                _left = value;
                OnPropertyChanged("Left");
            }
        }

        string _right;
        public string Right
        {
            get { return _right; }
            set
            {
                _right = value;
                OnPropertyChanged("Right");
            }
        }

        string _footer;
        public string Footer
        {
            get { return _footer; }
            set
            {
                _footer = value;
                OnPropertyChanged("Footer");
            }
        }

        public HeaderLayout()
        {
        }

        public HeaderLayout(string header)
        {
            Header = header;
        }

        /// <summary>
        /// Builds a two-column table: Header spans both columns, Left and Right sit side by side,
        /// and Footer spans both. Each cell comes from GetLayoutValue with the same analyst text,
        /// and an empty block yields an empty cell.
        /// </summary>
        public string GetHtmlByHeaderLayout(string analyst)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("<div class=\"header\">");
            sb.AppendLine("<table>");
            sb.AppendLine("<tr valign=\"top\">");
            sb.AppendLine("<td colspan=\"2\">" + GetLayoutValue(Header, analyst) + "</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr valign=\"top\">");
            sb.AppendLine("<td>" + GetLayoutValue(Left, analyst) + "</td>");
            sb.AppendLine("<td>" + GetLayoutValue(Right, analyst) + "</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr valign=\"top\">");
            sb.AppendLine("<td colspan=\"2\">" + GetLayoutValue(Footer, analyst) + "</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// Splits the text into lines after dropping "\r" and turns each line into one paragraph,
        /// so "a\r\nb" gives two &lt;p&gt; elements.
        /// </summary>
        static string GetLayoutValue(string text, string analyst)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            var res = new System.Text.StringBuilder();
            var strings = text.Replace("\r", "").Split('\n');

            foreach (var s in strings)
            {
                var styleStr = "";
                // Double spaces become non-breaking pairs so HTML does not collapse them. Four
                // spaces give two pairs, while three give one pair plus an ordinary space.
                var val = s.Replace("  ", "\u00A0\u00A0");
                // The substitution happens before the empty check, so a line holding only
                // "[analyst]" with an empty analyst becomes &nbsp;.
                if (val.Contains("[analyst]"))
                    val = val.Replace("[analyst]", analyst);
                // An empty line becomes &nbsp; so the paragraph still takes up a line of height.
                if (string.IsNullOrEmpty(val))
                    val = "&nbsp;";

                // Markers are checked after the &nbsp; step, so a line that is only "[center]"
                // ends up as an empty styled paragraph. "[title][center]Report" gives <p
                // style="font-size:2em; font-weight:bold;text-align:center;">Report</p>.
                if (val.Contains("[title]"))
                {
                    val = val.Replace("[title]", "");
                    styleStr += "font-size:2em; font-weight:bold;";
                }
                if (val.Contains("[center]"))
                {
                    val = val.Replace("[center]", "");
                    styleStr += "text-align:center;";
                }
                // If both [center] and [right] appear, both declarations are written and the later
                // text-align:right takes effect in CSS.
                if (val.Contains("[right]"))
                {
                    val = val.Replace("[right]", "");
                    styleStr += "text-align:right;";
                }

                if (!string.IsNullOrEmpty(styleStr))
                    styleStr = " style=\"" + styleStr + "\"";
                res.AppendLine("<p" + styleStr + ">" + val + "</p>");
            }
            return res.ToString();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
