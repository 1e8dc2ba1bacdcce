using System.ComponentModel;

namespace Welnovel.ReportHelper
{
    /// <summary>
    /// Layout of a report header or signature: a header line, a left and a right block and a footer; kept
    /// as JSON in the report settings.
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
        /// Builds a two-row-plus-header-and-footer HTML table: Header and Footer span both columns,
        /// Left and Right share the middle row.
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
        /// Each line becomes one paragraph; an empty or null text yields an empty string rather
        /// than an empty paragraph.
        /// </summary>
        static string GetLayoutValue(string text, string analyst)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            var res = new System.Text.StringBuilder();
            // Carriage returns are dropped first so CRLF and LF texts split into the same lines.
            var strings = text.Replace("\r", "").Split('\n');

            foreach (var s in strings)
            {
                var styleStr = "";
                // Double spaces become two non-breaking spaces so HTML does not collapse the
                // indentation; a single space stays as is.
                var val = s.Replace("  ", "\u00A0\u00A0");
                if (val.Contains("[analyst]"))
                    val = val.Replace("[analyst]", analyst);
                // An empty line becomes &nbsp; so the paragraph still takes up a line of height.
                if (string.IsNullOrEmpty(val))
                    val = "&nbsp;";

                // Markers may be combined on one line; each is removed and adds its style, e.g.
                // "[title][center]Report" gives bold 2em centered "Report".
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
