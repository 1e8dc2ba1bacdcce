/*
 * Builds the HTML for one report subsection. AsPrev writes, in order, an optional heading, the raw
 * Html, the table, the images as inline PNG data URIs and the messages. Both table writers share
 * GetHtmlHeaders, which emits an optional upper header row and then the simple header row.
 * GetHtmlBaseTable merges cells, downward in the GroupForColumns columns and rightward into empty
 * cells when IsColSpan is set; GetHtmlSimpleTable writes each cell as it is. AddKeyAndSimpleHeader
 * grows Keys and SimpleHeaders together, so while both are filled only through it, the same index
 * in each names the same column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Welnovel.ReportHelper
{
    /// <summary>
    /// One part of a report section: a table with headers, pictures and messages. Keys name the table
    /// columns in the exported data.
    /// </summary>
    public class ReportSubSection
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Html { get; set; }
        public TableStyle Style { get; set; }
        public ReportTable Table { get; set; }
        public List<string> Keys { get; set; } = new List<string>();

        /// <summary>
        /// Keys of the rows of a table of names and values, with the name of each row.
        /// </summary>
        public List<KeyValuePair<string, string>> RowKeys { get; set; } = new List<KeyValuePair<string, string>>();
        public List<string> SimpleHeaders { get; set; }
        public List<string> AdditionalHeaders { get; set; }
        /// <summary>
        /// Column indexes whose repeated values GetHtmlBaseTable draws once with a rowspan. Their
        /// order does not matter, because SameGroupAbove filters them by index.
        /// </summary>
        public List<int> GroupForColumns { get; set; } = new List<int>();
        /// <summary>
        /// Pixel widths by column index, used only on the lower header row. A missing, zero or
        /// negative entry adds no style.
        /// </summary>
        public List<int> Widths { get; set; }
        public Cells Messages { get; set; } = new Cells();
        public List<ReportImage> Images { get; set; }
        public bool IsNumerableMessages { get; set; }
        public bool IsGroup { get; set; }
        public bool IsFirstInGroup { get; set; }
        public bool IsBorderedTablesInGroup { get; set; }
        public bool IsColSpan { get; set; }
        public bool SkipXlsxNumericParse { get; set; }
        public bool XlsxNumericParseWithCkeck { get; set; }

        public void AddKey(string key, string name)
        {
            RowKeys.Add(new KeyValuePair<string, string>(key, name));
        }

        /// <summary>
        /// The SimpleHeaders list is created here on first use. Keys always exists, because it is
        /// initialised where it is declared.
        /// </summary>
        public void AddKeyAndSimpleHeader(string key, string header)
        {
            Keys.Add(key);
            if (SimpleHeaders == null)
                SimpleHeaders = new List<string>();
            SimpleHeaders.Add(header);
        }

        /// <summary>
        /// The subsection as HTML, to be shown inside a cell of another table.
        /// </summary>
        public string AsPrev()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(Name))
                sb.AppendLine("<h2>" + Name + "</h2>");
            if (!string.IsNullOrEmpty(Html))
                sb.AppendLine(Html);
            // Only TableStyle.NoBorderTable selects the "noborder" class. Every other style gets a
            // plain table.
            GetHtmlBaseTable(sb, Style == TableStyle.NoBorderTable);
            GetHtmlImages(sb);
            GetHtmlMessages(sb);
            return sb.ToString();
        }

        public bool HasData()
        {
            // With a null list, the null-conditional comparison is false, so a null part counts as
            // empty. A subsection with only Html still has data.
            return Table?.Count > 0 || Messages?.Count > 0 || Images?.Count > 0 || !string.IsNullOrEmpty(Html);
        }

        /// <summary>
        /// Header text "name|unit" is shown as "name, unit"; "NaN" as nothing.
        /// </summary>
        private static string HeaderToHtml(string header)
        {
            // Examples: "Temp|C" gives "Temp, C"; "Temp|" gives "Temp"; "NaN" and null both give
            // an empty string. Any "NaN" inside a longer header is removed too.
            var text = (header ?? string.Empty).Replace("NaN", string.Empty);
            var parts = text.Split('|');
            return parts.Length > 1 && parts[1].Length > 0 ? parts[0] + ", " + parts[1] : parts[0];
        }

        private string Width(int column)
        {
            // Example: with Widths [100, 0], column 0 gets style="width: 100px;", while column 1
            // and any column past the list get nothing.
            return Widths != null && column < Widths.Count && Widths[column] > 0 ? @" style=""width: " + Widths[column] + @"px;""" : string.Empty;
        }

        private void GetHtmlHeaders(StringBuilder sb)
        {
            if (AdditionalHeaders != null && AdditionalHeaders.Count > 0)
            {
                sb.Append("<tr>");
                // Repeated neighbouring headers of the upper row stand over their columns as one.
                for (int i = 0; i < AdditionalHeaders.Count;)
                {
                    // The span counts only equal neighbours. ["A","A","B"] gives a two-column "A"
                    // then "B", but ["A","B","A"] gives three separate cells.
                    int span = 1;
                    while (i + span < AdditionalHeaders.Count && AdditionalHeaders[i + span] == AdditionalHeaders[i])
                        span++;
                    sb.Append(span > 1 ? @"<th colspan=""" + span + @""">" : "<th>").Append(HeaderToHtml(AdditionalHeaders[i])).Append("</th>");
                    i += span;
                }
                sb.AppendLine("</tr>");
            }

            if (SimpleHeaders != null && SimpleHeaders.Count > 0)
            {
                sb.Append("<tr>");
                for (int i = 0; i < SimpleHeaders.Count; i++)
                    sb.Append("<th").Append(Width(i)).Append(">").Append(HeaderToHtml(SimpleHeaders[i])).Append("</th>");
                sb.AppendLine("</tr>");
            }
        }

        /// <summary>
        /// Rows of cells, the headers first, with no merging.
        /// </summary>
        public void GetHtmlSimpleTable(StringBuilder sb)
        {
            if (Table == null)
                return;
            sb.AppendLine(@"<table class=""simple"">");
            GetHtmlHeaders(sb);
            foreach (var row in Table)
            {
                sb.Append("<tr>");
                foreach (var cell in row)
                    sb.Append("<td").Append(cell.GetStyle()).Append(">").Append(cell.GetValue()).Append("</td>");
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</table>");
        }

        /// <summary>
        /// The headers, then the rows. In the GroupForColumns columns a value repeated in the rows below is
        /// drawn once, over those rows; with IsColSpan an empty cell widens the cell on its left.
        /// </summary>
        public void GetHtmlBaseTable(StringBuilder sb, bool isNoBorder = false)
        {
            if (Table == null)
                return;
            sb.AppendLine(isNoBorder ? @"<table class=""noborder"">" : @"<table>");
            GetHtmlHeaders(sb);
            for (int r = 0; r < Table.Count; r++)
            {
                var row = Table[r];
                sb.Append("<tr>");
                for (int c = 0; c < row.Count; c++)
                {
                    var cell = row[c];
                    var text = cell.GetValue();
                    int rowSpan = 1, colSpan = 1;
                    // A cell equal to the one above it in the same group is skipped. The upper
                    // cell's rowspan already covers that row.
                    if (GroupForColumns.Contains(c))
                    {
                        if (r > 0 && c < Table[r - 1].Count && Table[r - 1][c].GetValue() == text && SameGroupAbove(r, c))
                            continue;
                        // Counts the rows below that repeat this value. For values X, X, Y in a
                        // grouped column, row 0 gets rowspan 2, row 1 writes nothing and row 2
                        // spans 1.
                        while (r + rowSpan < Table.Count && c < Table[r + rowSpan].Count && Table[r + rowSpan][c].GetValue() == text && SameGroupAbove(r + rowSpan, c))
                            rowSpan++;
                    }
                    // Empty cells to the right are absorbed. A row "A", "", "" gives one cell with
                    // colspan 3.
                    if (IsColSpan)
                        while (c + colSpan < row.Count && row[c + colSpan].GetValue().Length == 0)
                            colSpan++;
                    sb.Append("<td").Append(cell.GetStyle());
                    if (rowSpan > 1) sb.Append(@" rowspan=""" + rowSpan + @"""");
                    if (colSpan > 1) sb.Append(@" colspan=""" + colSpan + @"""");
                    sb.Append(">").Append(text).Append("</td>");
                    // Moves past the cells the colspan absorbed so they are not written again.
                    c += colSpan - 1;
                }
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</table>");
        }

        /// <summary>
        /// A value joins the one above only while the grouped columns to its left join as well.
        /// </summary>
        private bool SameGroupAbove(int row, int column)
        {
            // Example with grouped columns 0 and 1 and rows (P, X) then (Q, X): column 1 repeats
            // X, but column 0 changes, so the X in the second row is drawn again and not merged.
            foreach (var c in GroupForColumns.Where(g => g < column))
            {
                // A row too short to have a grouped column to the left ends the join. This stops
                // indexing past the end of the row.
                if (c >= Table[row].Count || c >= Table[row - 1].Count || Table[row][c].GetValue() != Table[row - 1][c].GetValue())
                    return false;
            }
            return true;
        }

        public void GetHtmlImages(StringBuilder sb)
        {
            if (Images == null)
                return;
            foreach (var image in Images)
            {
                if (!string.IsNullOrEmpty(image.Name))
                    sb.AppendLine("<p>" + image.Name + "</p>");
                sb.Append(@"<img src=""data:image/png;base64," + image.Base64 + @"""");
                // A zero or negative size leaves the attribute out, so the browser uses the
                // picture's own size.
                if (image.Width > 0) sb.Append(@" width=""" + image.Width + @"""");
                if (image.Height > 0) sb.Append(@" height=""" + image.Height + @"""");
                sb.AppendLine("/>");
            }
        }

        /// <summary>
        /// With IsNumerableMessages each message gets its number.
        /// </summary>
        public void GetHtmlMessages(StringBuilder sb)
        {
            if (Messages == null)
                return;
            int number = 0;
            foreach (var message in Messages)
            {
                var text = message.GetValue();
                // Empty messages get no number and do not advance the count. Messages "a", "", "b"
                // become "1. a", an empty paragraph, and "2. b".
                if (IsNumerableMessages && text.Length > 0)
                    text = ++number + ". " + text;
                sb.AppendLine("<p" + message.GetStyle() + ">" + text + "</p>");
            }
        }
    }
}
