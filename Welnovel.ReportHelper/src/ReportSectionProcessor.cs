/*
 * Renders a list of report sections as HTML, as separator-delimited text or as an Excel workbook,
 * and also builds export data, serializes it to XML or JSON, translates report text from a
 * dictionary embedded in HTML, and saves text files or starts external programs. Each renderer
 * walks sections and then their subsections in list order and appends to one output, so list order
 * is report order. In the Excel path a named or identified subsection gets its own sheet, while an
 * unnamed one with data is written below the content already on the current sheet. Localization
 * changes the sections in place, so it has to run before a renderer for its text to appear in the
 * output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Manager;
using Welnovel.UI.Chart;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;

namespace Welnovel.ReportHelper
{
    public static class ReportSectionProcessor
    {
        /// <summary>
        /// Id of the export entry and of its table that hold shared information; MaxDateKey is the
        /// param name under which SetMaxChromatogramDate stores its date.
        /// </summary>
        public const string CommonInfoKey = "CommonInfo";
        public const string MaxDateKey = "MaxDate";
        /// <summary>
        /// For each section it writes an optional page-break div, the name as h1, the raw Html, the
        /// subsections, and then the section messages after an hr of class end. Null sections and
        /// null subsections are skipped. The builder itself is returned, not a string.
        /// </summary>
        public static StringBuilder ProcessSectionsToHtml(this List<ReportSection> sections)
        {
            var sb = new StringBuilder();
            foreach (ReportSection section in sections)
            {
                if (section == null)
                    continue;

                if (section.IsNewPdfPage)
                    sb.AppendLine(@"<div style=""page-break-before: always;""></div>");

                if (!string.IsNullOrEmpty(section.Name))
                    sb.AppendLine(@"<h1>" + section.Name + @"</h1>");

                if (!string.IsNullOrEmpty(section.Html))
                    sb.AppendLine(section.Html);

                // Tracks whether a group table row is open; consecutive group subsections share
                // one table, each in its own td cell.
                bool isEnabledTableGroup = false;

                if (section.SubSections != null)
                    foreach (ReportSubSection subSection in section.SubSections)
                    {
                        if (subSection == null)
                            continue;

                        // A group ends when a non-group subsection arrives or when a group
                        // subsection starts a new group. Example: flags group, group, group marked
                        // first, plain give one table of two cells, then a second table of one
                        // cell, then the plain subsection outside any table. The opening group
                        // subsection does not need IsFirstInGroup set.
                        bool isEndedGroup = !subSection.IsGroup || subSection.IsFirstInGroup;

                        if (isEndedGroup && isEnabledTableGroup)
                        {
                            sb.AppendLine(@"</tr></table>");
                            isEnabledTableGroup = false;
                        }

                        if (subSection.IsGroup && !isEnabledTableGroup)
                        {
                            // The bordered flag of the subsection that opens the table picks the
                            // table class; each later cell uses its own subsection's flag.
                            string className = subSection.IsBorderedTablesInGroup ? "table-container" : "noborder";
                            sb.AppendLine(@"<table class=""" + className + @"""><tr style=""vertical-align: top;"">");

                            isEnabledTableGroup = true;
                        }

                        if (subSection.IsGroup && isEnabledTableGroup)
                            sb.AppendLine(subSection.IsBorderedTablesInGroup ? @"<td>" : @"<td class=""noborder"">");


                        if (!string.IsNullOrEmpty(subSection.Name))
                            sb.AppendLine(@"<h2>" + subSection.Name + @"</h2>");

                        if (!string.IsNullOrEmpty(subSection.Html))
                            sb.AppendLine(subSection.Html);

                        // MethodTable and KeyValueTable share the simple-table renderer, and
                        // NoBorderTable is the base table called with true.
                        switch (subSection.Style)
                        {
                            case TableStyle.MethodTable:
                                subSection.GetHtmlSimpleTable(sb);
                                break;

                            case TableStyle.KeyValueTable:
                                subSection.GetHtmlSimpleTable(sb);
                                break;

                            case TableStyle.BaseTable:
                                subSection.GetHtmlBaseTable(sb);
                                break;

                            case TableStyle.NoBorderTable:
                                subSection.GetHtmlBaseTable(sb, true);
                                break;

                            // The other layouts of the callers are drawn as base tables.
                            default:
                                subSection.GetHtmlBaseTable(sb);
                                break;
                        }

                        // Images and messages follow the table, inside the group cell when one is
                        // open.
                        subSection.GetHtmlImages(sb);

                        subSection.GetHtmlMessages(sb);

                        if (subSection.IsGroup && isEnabledTableGroup)
                            sb.AppendLine(@"</td>");
                    }

                // A group still open after the last subsection is closed here, so the table markup
                // is balanced.
                if (isEnabledTableGroup)
                    sb.AppendLine(@"</tr></table>");

                // With Messages null the null-conditional makes the comparison false, so neither
                // the separator nor any message is written.
                if (section.Messages?.Count > 0)
                {
                    sb.AppendLine(@"<hr class=""end"" align=""left""/>");
                    section.GetHtmlMessages(sb);
                }
            }
            return sb;
        }

        /// <summary>
        /// Every header and cell value is followed by the separator, the last one included, so each
        /// such line ends with a separator. Section names are upper-cased. A subsection without a
        /// Table contributes only its name, because its messages are written only inside the Table
        /// branch.
        /// </summary>
        public static StringBuilder ProcessSectionsToPlain(this List<ReportSection> sections, string separator)
        {
            var sb = new StringBuilder();
            foreach (ReportSection section in sections)
            {
                if (!string.IsNullOrEmpty(section.Name))
                    sb.AppendLine(section.Name.ToUpper());

                if (section.SubSections != null)
                    foreach (ReportSubSection subSection in section.SubSections)
                    {
                        if (!string.IsNullOrEmpty(subSection.Name))
                            sb.AppendLine(subSection.Name);

                        if (subSection.Table != null)
                        {
                            if (subSection.SimpleHeaders != null)
                            {
                                var header = "";
                                foreach (string line in subSection.SimpleHeaders)
                                {
                                    // Removes everything from the first pipe to the end of the
                                    // header and removes NaN; for example Area|mV becomes Area.
                                    // The Excel headers get the same cleanup.
                                    string strNew = Regex.Replace(line ?? "", @"\|.*?$", "").Replace("NaN", "");
                                    header += strNew + separator;
                                }
                                sb.AppendLine(header);
                            }

                            foreach (Cells row in subSection.Table)
                            {
                                string line = "";
                                foreach (Cell cell in row)
                                {
                                    string cellValue = cell.GetValue();
                                    line += cellValue + separator;
                                }
                                sb.AppendLine(line);
                            }

                            // A blank line after each table separates it from its messages and
                            // from the next subsection.
                            sb.AppendLine();

                            if (subSection.Messages != null)
                                foreach (Cell message in subSection.Messages)
                                {
                                    string line = message.GetValue();
                                    sb.AppendLine(line);
                                }
                        }
                    }

                sb.AppendLine();

                if (section.Messages != null)
                {
                    foreach (Cell message in section.Messages)
                    {
                        string line = message.GetValue();
                        sb.AppendLine(line);
                    }
                    sb.AppendLine();
                }
            }


            return sb;
        }

        /// <summary>
        /// Deletes an existing target file, creates a new package, copies in the first sheet of the
        /// template workbook when one can be read, fills sheets from the sections, saves, and opens
        /// the file when asked to. Sections without subsections produce no sheet. Any exception is
        /// shown in a message box instead of being passed to the caller.
        /// </summary>
        public static void ProcessSectionsToXlsx(this List<ReportSection> sections, OutputFileSettings settings)
        {
            try
            {
                if (File.Exists(settings.PathTarget))
                    File.Delete(settings.PathTarget);

                ExcelPackage excelPackage = new ExcelPackage(new FileInfo(settings.PathTarget));
                ExcelWorkbook workbook = excelPackage.Workbook;
                if (workbook == null)
                    return;

                ExcelWorksheet template = ReadExcelTemplate(settings.PathTemplate);

                // The template sheet keeps its own name, so a subsection whose sheet name matches
                // it writes onto that sheet instead of adding a new one.
                if (workbook != null && template != null)
                    workbook.Worksheets.Add(template.Name, template);

                foreach (ReportSection section in sections)
                {
                    if (section.SubSections != null)
                    {
                        string sectionPart = ConvertToSheetName(section.Id, section.Name);


                        ExcelWorksheet worksheet = null;
                        foreach (ReportSubSection subSection in section.SubSections)
                        {
                            // A subsection with a name or id gets its own sheet, or reuses a sheet
                            // with the same name; one with neither is written to the current sheet
                            // and skipped when it has no data. If no sheet exists yet, the
                            // GetSheetName call falls back to a name taken from the section alone.
                            bool isOwnSheet = !string.IsNullOrEmpty(subSection.Name) || !string.IsNullOrEmpty(subSection.Id);
                            if (!isOwnSheet && !subSection.HasData())
                                continue;

                            if (isOwnSheet || worksheet == null)
                            {
                                string sheetName = GetSheetName(sectionPart, subSection.Id, subSection.Name);
                                // An existing sheet of that name is reused, so the content of
                                // several subsections or sections with matching names piles up on
                                // one sheet.
                                worksheet = workbook.Worksheets.Any() && (workbook.Worksheets[sheetName] != null)
                                            ? workbook.Worksheets[sheetName]
                                            : workbook.Worksheets.Add(sheetName);
                            }


                            if (worksheet != null)
                                AddSubSection2Worksheet(subSection, worksheet);
                        }
                    }
                }

                // The file is opened with its associated program only when it exists after saving
                // and opening was requested.
                excelPackage.Save();
                excelPackage.Dispose();
                if (File.Exists(settings.PathTarget) && settings.IsNeedOpen)
                    System.Diagnostics.Process.Start(settings.PathTarget);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Appends a subsection below whatever the sheet already holds: a bold header, cleaned
        /// column headers, table rows, messages, then images. A column is widened to the character
        /// count of the longest text written into it and is never narrowed.
        /// </summary>
        private static void AddSubSection2Worksheet(ReportSubSection subSection, ExcelWorksheet worksheet)
        {
            int maxRow = worksheet?.Dimension?.End?.Row ?? 0;
            bool isEmptySheet = maxRow == 0;
            // Dimension is null on a sheet with no cells, so an empty sheet starts at row 1;
            // otherwise one blank row is left, e.g. content ending at row 10 puts this subsection
            // at row 12.
            int currentRow = maxRow == 0 ? 1 : maxRow + 2;

            // On an empty sheet the header falls back to the Id when there is no Name; on a sheet
            // with content only the Name is used, so an unnamed subsection added there gets no
            // header row.
            string header = !isEmptySheet
                                ? subSection.Name ?? ""
                                : !string.IsNullOrEmpty(subSection.Name)
                                    ? subSection.Name
                                    : subSection.Id ?? "";

            if (!string.IsNullOrEmpty(header))
            {
                worksheet.Cells[currentRow, 1].Style.Font.Bold = true;
                worksheet.Cells[currentRow, 1].Value = header;
                currentRow++;
            }

            if (subSection.SimpleHeaders != null)
            {
                int col = 1;
                foreach (string line in subSection.SimpleHeaders)
                {
                    string value = Regex.Replace(line ?? "", @"\|.*?$", "").Replace("NaN", "");
                    worksheet.Cells[currentRow, col].Value = value;
                    int width = value.Length;
                    if (worksheet.Column(col).Width < width)
                        worksheet.Column(col).Width = width;
                    col++;
                }
                currentRow++;
            }

            // These two flags turn numeric conversion off entirely or restrict it to values that
            // actually parse.
            bool noConvertToNumeric = subSection.SkipXlsxNumericParse;
            bool isConvertToNumericWithCheck = subSection.XlsxNumericParseWithCkeck;

            if (subSection.Table != null)
                foreach (Cells row in subSection.Table)
                {
                    int col = 1;

                    foreach (Cell cell in row)
                    {
                        // A null cell value is written as an empty string.
                        object value = cell.Value ?? "";

                        // Only string values that are right-aligned or contain ± are tried as
                        // numbers. Spaces, non-breaking spaces and ± are removed first, so "12
                        // 345.6" becomes 12345.6.
                        if (!noConvertToNumeric && value.GetType().Name == "String" && (((cell.Style & CellStyle.Right) == CellStyle.Right) || value.ToString().Contains("±")))
                        {
                            string s = value.ToString()
                                .Replace(" ", "")
                                .Replace("\u00A0", "")
                                .Replace("±", "")
                                ;
                            // The pattern needs only one digit or dot anywhere, so text such as 5
                            // min passes here and is then settled by TryParse and the check flag.
                            if (Regex.IsMatch(s, @"[0-9\.]+"))
                            {
                                double number;
                                // Parsing uses invariant-style number format info, so '.' is the
                                // decimal separator. Without the check flag, a failed parse still
                                // writes number, which is then 0.
                                if (double.TryParse(s, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo(), out number) || !isConvertToNumericWithCheck)
                                    value = number;
                            }
                        }

                        // Strings are then cleaned: the /// marker becomes empty, an img tag is
                        // removed from the cell and its PNG base64 data is queued as an image of
                        // this subsection, and each br becomes two spaces.
                        if (value.GetType().Name == "String")
                        {
                            if ((string)value == "///")
                                value = "";

                            if (value.ToString().Contains("<img"))
                            {
                                var match = Regex.Match(value.ToString(), @"<img src=""(.*?)"".*?>");
                                if (match.Success)
                                {
                                    string base64 = match.Groups[1].Value.Replace(@"data:image/png;base64,", "");
                                    // Images found in cells join the subsection's own Images list,
                                    // so they are drawn below this table with the others and stay
                                    // on the subsection object afterward.
                                    if (subSection.Images == null) subSection.Images = new List<ReportImage>();
                                    subSection.Images.Add(new ReportImage() {Name = "", Base64 = base64});
                                }
                                value = "";
                            }

                            if (value.ToString().Contains("<br>"))
                                value = value.ToString().Replace("<br>", "  ");
                        }

                        worksheet.Cells[currentRow, col].Value = value;

                        // The width comes from the text returned by GetValue, not from the
                        // converted value, so numeric cells are sized by their original text.
                        int width = cell.GetValue().Length;
                        if (worksheet.Column(col).Width < width)
                            worksheet.Column(col).Width = width;

                        col++;
                    }
                    currentRow++;
                }

            if (subSection.Messages != null && subSection.Messages.Count > 0)
            {
                // One blank row separates the table from the messages, which all go in column 1.
                currentRow++;
                foreach (Cell message in subSection.Messages)
                {
                    worksheet.Cells[currentRow, 1].Value = message.GetValue();
                    currentRow++;
                }
            }

            if (subSection.Images == null) return;

            // Images are placed from the row after the last written content. Each name goes in
            // column 1 of the row after prevRow with the picture anchored there, and the next
            // image starts height/20 plus 2 rows further down.
            int prevRow = currentRow;

            // Every drawing already on the worksheet is removed before this subsection's images
            // are added.
            worksheet.Drawings.Clear();

            foreach (ReportImage reportImage in subSection.Images)
            {
                // Each image is tried on its own; one that fails to decode or to be added is
                // skipped without moving prevRow.
                try
                {
                    Image image = reportImage.Base64.Base64ToImage();

                    // The picture name joins the image name and its start row, and the row grows
                    // with each image, so the names differ even when the image names are empty.
                    var picture = worksheet.Drawings.AddPicture(reportImage.Name + prevRow.ToString(), image);
                    int height = image.Height / 20;
                    worksheet.Cells[prevRow + 1, 1].Value = reportImage.Name;
                    picture.SetPosition(prevRow + 1, 0, 0, 0);
                    prevRow += height + 2;
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Any serializer failure is thrown again as a new Exception with the same message and
        /// inner exception.
        /// </summary>
        public static void SerializeXml(List<ExportData> exportData, string file)
        {
            try
            {
                Serializer.SerializeToXml(exportData, file);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Writes through SaveTextFile with the default of not opening the file; errors from
        /// serializing are thrown again like in SerializeXml.
        /// </summary>
        public static void SerializeJson(List<ExportData> exportData, string file)
        {
            try
            {
                var serializer = new JavaScriptSerializer();
                // NaN is not valid JSON, so it is replaced with null. Every "NaN" substring is
                // replaced, including any inside string values.
                string json = serializer.Serialize(exportData)?.Replace("NaN", "null");
                SaveTextFile(file, json);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Only sections with a non-empty Id are exported, in list order, each converted by the
        /// ExportData constructor.
        /// </summary>
        public static List<ExportData> GetExportData(List<ReportSection> sections)
        {
            var exportData = new List<ExportData>();
            foreach (ReportSection section in sections)
            {
                if (string.IsNullOrEmpty(section.Id))
                    continue;

                exportData.Add(new ExportData(section));
            }
            return exportData;
        }


        /// <summary>
        /// Makes sure there is a CommonInfo entry at the front of the list and a CommonInfo table
        /// at the front of its tables, creating either one when absent, then adds a MaxDate param.
        /// A second call adds another MaxDate param rather than replacing the first.
        /// </summary>
        public static void SetMaxChromatogramDate(this List<ExportData> exportData, DateTime maxChromatogramDate)
        {
            var data = exportData.FirstOrDefault(e => e.Id == CommonInfoKey);
            if (data == null)
            {
                data = new ExportData(CommonInfoKey);
                exportData.Insert(0, data);
            }

            var table = data.Tables.FirstOrDefault(t => t.Id == CommonInfoKey);
            if (table == null)
            {
                table = new ExportDataTable(CommonInfoKey);
                data.Tables.Insert(0, table);
            }

            table.Params.Add(new ExportParam(MaxDateKey, maxChromatogramDate));
        }


        /// <summary>
        /// ParseAppPath splits the path into the program at index 0 and its arguments at index 1. A
        /// missing program file raises an exception naming it, and every error is thrown again as a
        /// new Exception with the original message.
        /// </summary>
        public static void RunExternalApp(string path)
        {
            string[] s = path.ParseAppPath();
            string app = s[0];
            string args = s[1];

            try
            {
                if (!File.Exists(app))
                    throw new Exception(@"File " + app + " not found!");
                
                System.Diagnostics.Process.Start(app, args);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// For file names containing .html anywhere, tabs are inserted before row and cell tags to
        /// indent the markup. The directory is created if needed and the text is written as UTF-8
        /// inside the TryImpersonate scope. Any exception, including one from a null file name, is
        /// caught and dropped.
        /// </summary>
        public static void SaveTextFile(string file, string text, bool isNeedOpen = false)
        {
            try
            {
                if (file.Contains(".html"))
                {
                    text = text.Replace(@"<tr", "\t<tr");
                    text = text.Replace(@"</tr>", "\t</tr>");
                    text = text.Replace(@"<th", "\t\t<th");
                    text = text.Replace(@"<td", "\t\t<td");
                }

                string dir = Path.GetDirectoryName(file);
                // Path.GetDirectoryName gives null for a root path, and then nothing is written.
                if (dir == null)
                    return;

                using (SecureUser.TryImpersonate())
                {
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    File.WriteAllText(file, text, Encoding.UTF8);
                }

                if (isNeedOpen)
                    System.Diagnostics.Process.Start(file);
            }
            catch
            { }
        }
        /// <summary>
        /// Opens the template first as the current user and retries inside TryImpersonate only when
        /// that fails. It returns the first sheet, or null when the file is missing or neither
        /// attempt succeeds.
        /// </summary>
        private static ExcelWorksheet ReadExcelTemplate(string file)
        {
            if (!File.Exists(file))
                return null;

            ExcelPackage p;
            try
            {
                p = new ExcelPackage(new FileInfo(file));
            }
            catch
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        p = new ExcelPackage(new FileInfo(file));
                    }
                }
                catch
                {
                    return null;
                }
            }   

            return p.Workbook.Worksheets.FirstOrDefault();
        }

        /// <summary>
        /// Puts the subsection part before the section part and trims the subsection part so the
        /// result fits the 31-character sheet-name limit of Excel. Example: section part
        /// SampleResults (13 characters) and subsection part PeakTable give PeakTableSampleResults
        /// (22 characters). When the section part has 31 or more characters the subsection part is
        /// dropped and the section part is cut to 31.
        /// </summary>
        private static string GetSheetName(string sectionPart, string subSectionId, string subSectionName)
        {
            string subSectionPart  = ConvertToSheetName(subSectionId, subSectionName);
            string result;

            if(subSectionPart.Equals(sectionPart))
                result = subSectionPart;
            else if (sectionPart.Length >= 31)
                result = sectionPart;
            else
            {
                // Characters left for the subsection part; a 25-character section part leaves 6,
                // so PeakTable becomes PeakTa.
                int i = 31 - sectionPart.Length;

                if(i < subSectionPart.Length)
                    subSectionPart = subSectionPart.Substring(0, i);

                result = subSectionPart + sectionPart;
            }


            return result.Length <= 31 ? result : result.Substring(0, 31);
        }

        /// <summary>
        /// Uses the id when it is present, or the name otherwise. It removes colon, asterisk and
        /// both slashes, turns other listed punctuation into spaces, and joins the words with each
        /// first letter upper-cased. Example: the name peak area (%) gives PeakArea, while the id
        /// Peak_Area keeps its underscore and stays Peak_Area.
        /// </summary>
        private static string ConvertToSheetName(string id, string name)
        {
            bool fromId = !string.IsNullOrEmpty(id);
            string line = fromId ? id : name;
            if (string.IsNullOrEmpty(line))
                return "";

            line = 
                line
                .Replace(":", "")
                .Replace("*", "")
                .Replace("\\", "")
                .Replace("/", "")
            
                .Replace("(", " ")
                .Replace(")", " ")

                .Replace("+", " ")
                .Replace("-", " ")
                .Replace("=", " ")

                .Replace("&", " ")
                .Replace("%", " ")
                .Replace("#", " ")
                .Replace("@", " ")
                .Replace("$", " ")
                .Replace("^", " ")
                .Replace("!", " ")
                .Replace(",", " ")
                ;
            if (!fromId)
                line = line.Replace("_", " ");

            // One pass of double-space replacement can leave runs of spaces; the empty-entry
            // filter after Split drops what remains.
            line = line
                .Replace("  ", " ")
                .Trim();

            var enumerable = line
                .Split(' ')
                .Where(s => !string.IsNullOrEmpty(s))
                .Select(s =>
                {
                    // Only the first letter of each word is upper-cased; the other letters keep
                    // their case.
                    char first = Char.ToUpper(s[0]);
                    return s.Length <= 1
                               ? first.ToString()
                               : first + s.Substring(1);
                }
                );

            line = String.Join("", enumerable);
            return line;
        }

        /// <summary>
        /// Reads a dictionary from the first HTML comment that starts with localization, one entry
        /// per line. It replaces section and subsection names, messages, both header lists and
        /// table cell values in place. A text takes the second semicolon-separated field of the
        /// first dictionary line that contains it, so the line Peak table;Tabla de picos turns Peak
        /// table into Tabla de picos. If that first matching line has no semicolon, the text is
        /// left as it is.
        /// </summary>
        public static void Localization(this List<ReportSection> reportSections, string html)
        {
            var match = Regex.Match(html, @"<!-- localization(.*?)-->", RegexOptions.Singleline);
            if (!match.Success)
                return;

            string[] dictionary = match.Groups[1].Value.Split('\n');

            foreach (var section in reportSections)
            {
                string sectionLine =
                    dictionary.FirstOrDefault(l => section.Name != null && l.Contains(section.Name));
                if (sectionLine != null && sectionLine.Contains(";"))
                    section.Name = sectionLine.Split(';')[1];

                if (section.Messages != null)
                    for (int i = 0; i < section.Messages.Count; i++)
                    {
                        string messageLine = dictionary.FirstOrDefault(l => l.Contains(section.Messages[i].GetValue()));
                        if (messageLine != null && messageLine.Contains(";"))
                            section.Messages[i].Value = messageLine.Split(';')[1];
                    }

                // SubSections is null-checked here, as in the render methods.
                if (section.SubSections != null)
                foreach (var subSection in section.SubSections)
                {
                    string subSectionLine = dictionary.FirstOrDefault(l => subSection.Name != null && l.Contains(subSection.Name));
                    if (subSectionLine != null && subSectionLine.Contains(";"))
                        subSection.Name = subSectionLine.Split(';')[1];

                    if (subSection.Messages != null)
                        for (int i = 0; i < subSection.Messages.Count; i++)
                        {
                            string messageLine = dictionary.FirstOrDefault(l => l.Contains(subSection.Messages[i].GetValue()));
                            if (messageLine != null && messageLine.Contains(";"))
                                subSection.Messages[i].Value = messageLine.Split(';')[1];
                        }

                    if (subSection.SimpleHeaders != null)
                        for (int i = 0; i < subSection.SimpleHeaders.Count; i++)
                        {
                            string header = subSection.SimpleHeaders[i];
                            if (string.IsNullOrEmpty(header))
                                continue;
                            string headerLine = dictionary.FirstOrDefault(l => l.Contains(header));
                            if (headerLine != null && headerLine.Contains(";"))
                                subSection.SimpleHeaders[i] = headerLine.Split(';')[1];
                        }

                    if (subSection.AdditionalHeaders != null)
                        for (int i = 0; i < subSection.AdditionalHeaders.Count; i++)
                        {
                            string header = subSection.AdditionalHeaders[i];
                            if (string.IsNullOrEmpty(header))
                                continue;
                            string headerLine = dictionary.FirstOrDefault(l => l.Contains(header));
                            if (headerLine != null && headerLine.Contains(";"))
                                subSection.AdditionalHeaders[i] = headerLine.Split(';')[1];
                        }
                    
                    // Cells are matched by their GetValue text and updated by setting Value, so a
                    // translated cell then holds the plain translated string.
                    if (subSection.Table != null)
                        foreach (Cells row in subSection.Table)
                        {
                            foreach (Cell cell in row)
                            {
                                string cellValue = cell.GetValue();
                                string cellLine = dictionary.FirstOrDefault(l => l.Contains(cellValue));
                                if (cellLine != null && cellLine.Contains(";"))
                                    cell.Value = cellLine.Split(';')[1];
                            }

                        }
                }
            }
        }
    }
}
