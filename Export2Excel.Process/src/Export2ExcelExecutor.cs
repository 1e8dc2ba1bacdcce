/*
 * Fills an Excel template with chromatogram data through EPPlus and saves the result as a report.
 * Run opens the template, copies or reuses the report sheet, and then takes one of two fill paths.
 * If the sheet name contains a backtick, tagged cells inside the workbook's named ranges are
 * resolved against an arbitrary object by PropertyProcessor. Otherwise, fixed bracket tags such as
 * "[Image]" or "[Peak..." are replaced from Package via ExportData. Both paths work on the
 * _workbook and _worksheet fields that Run sets, so the private fill methods depend on Run having
 * set them first. Afterwards an optional points sheet is added, and the package is saved, signed
 * as an OPC package and optionally opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using Export2Excel.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Manager;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;

namespace Export2Excel
{
    public class Export2ExcelExecutor
    {
        /// <summary>
        /// Created on first access of Instance; every caller then shares the same fields, which
        /// each Run overwrites.
        /// </summary>
        private static Export2ExcelExecutor _instance;
        private ExcelWorkbook _workbook;
        private ExcelWorksheet _worksheet;
        private ExportData _exportData;
        /// <summary>
        /// Tag prefixes that InsertRows and InsertPeaks process in this order; they are matched
        /// with Contains, so "[Peak" matches any cell text holding that substring.
        /// </summary>
        private static readonly string[] Tables = new[] { "[Peak", "[Level", "[Group" };

        public static Export2ExcelExecutor Instance
        {
            get
            {
                return _instance ?? (_instance = new Export2ExcelExecutor());
            }
        }

        /// <summary>
        /// Cleared at the start of every Run and set only when the backtick path catches a
        /// PropertyException, so it holds the last such error only.
        /// </summary>
        public string LogMessage { get; set; }

        /// <summary>
        /// When true, AppPoints writes every channel's samples to a separate sheet after either
        /// fill path; that step reads Package, so Package must be set.
        /// </summary>
        public bool IsAddPoints { get; set; }

        /// <summary>
        /// Any failure to open the template or find the template sheet shows a message box and
        /// returns before anything is saved.
        /// </summary>
        public void Run(object rootObject, string fileTemplate, string fileOutput, string sheetTemplateName, string sheetName, bool isOpenFile)
        {
            LogMessage = string.Empty;
            var package = CreateExcelPackage(fileTemplate);
            if (package == null)
            {
                MessageBox.Show(String.Format(Resources.ErrorSaveFile, fileTemplate), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            _workbook = package.Workbook;
			if (_workbook.Worksheets[sheetTemplateName] == null)
            {
				MessageBox.Show(String.Format(Resources.ErrorSheetReportNotFound, fileTemplate, sheetName), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
            }
			// When the target name differs from the template and a sheet of that name already
			// exists, it is deleted so Add can make a fresh copy of the template; when the names
			// are equal, the template sheet itself is filled in place.
			if (sheetTemplateName != sheetName && _workbook.Worksheets[sheetName] != null)
            {
                _workbook.Worksheets.Delete(_workbook.Worksheets[sheetName]);
            }
            _worksheet = sheetTemplateName != sheetName ? _workbook.Worksheets.Add(sheetName, _workbook.Worksheets[sheetTemplateName]) : _workbook.Worksheets[sheetTemplateName];
            // A backtick in the sheet name selects the named-range tag path instead of the fixed
            // bracket tags.
            if (sheetName.Contains("`"))
            {
                InsertDataUniversal(rootObject);
            }
            else
            {
                InsertData();
            }
            AppPoints();
            SaveAndStartReport(package, fileOutput, isOpenFile);
        }

        /// <summary>
        /// Opens the file first with the current credentials and on any exception retries once
        /// inside the SecureUser.TryImpersonate scope; returns null when both attempts throw, which
        /// Run reports as an error.
        /// </summary>
        private static ExcelPackage CreateExcelPackage(string file)
        {
            ExcelPackage package;
            try
            {
                package = new ExcelPackage(new FileInfo(file));
            }
            catch
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        package = new ExcelPackage(new FileInfo(file));
                    }
                }
                catch
                {
                    return null;
                }
            }
            return package;
        }

        /// <summary>
        /// Saves and signs with the same retry pattern as CreateExcelPackage; because both calls
        /// share one try, an exception from SignFile after a successful save also repeats the save
        /// under impersonation.
        /// </summary>
        private static void SaveAndStartReport(ExcelPackage package, string fileOutput, bool isOpenFile)
        {
            try
            {
                package.SaveAs(new FileInfo(fileOutput));
                SignFile(fileOutput);
            }
            catch
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        package.SaveAs(new FileInfo(fileOutput));
                        SignFile(fileOutput);
                    }
                }
                catch
                {
                    MessageBox.Show(String.Format(Resources.ErrorSaveFile, fileOutput), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            // The report is opened with its default shell program only when requested and the file
            // exists; after a second failure the method has already returned.
            if (isOpenFile && File.Exists(fileOutput))
            {
                System.Diagnostics.Process.Start(fileOutput);
            }
        }

        /// <summary>
        /// Reopens the saved file as a System.IO.Packaging package, calls Sign on it and closes it
        /// so the changes are written back; the file must not be locked by another handle.
        /// </summary>
        private static void SignFile(string fileName)
        {
            var package = System.IO.Packaging.Package.Open(fileName);
            package.Sign();
            package.Close();
        }

        /// <summary>
        /// Each tag range is filled in IndexRange order. PropertyProcessor.Process returns pairs
        /// whose Key is the position of a tag in tagsList. The tag with the most values decides row
        /// expansion: with tags A and B, three values for key 0 and one for key 1 give maxInsert 3
        /// and indexTemplate 0. If the range name contains "n", two rows are then inserted below
        /// A's cell.
        /// </summary>
        private void InsertDataUniversal(object rootObject)
        {
            var tagRanges = GetTagRanges();
            if (tagRanges == null)
                return;
            var countAddedRows = 0;
            var indexImg = 0;
            // countAddedRows and indexImg carry across ranges, so picture names stay distinct and
            // the final drawing shift covers every insertion.
            foreach (var tagRange in tagRanges.OrderBy(t => t.IndexRange).ToList())
            {  
                if (tagRange.Tags.Count < 1)
                    continue;
                var tagsList = tagRange.Tags.Select(tag => tag.Tag).ToList();
                var isNeedInsertRows = tagRange.IsNeedInsertRows;
                try
                {
                    var values = PropertyProcessor.Process(rootObject, tagsList).ToList();
                    // Only a strictly larger group replaces the current best, so on a tie the
                    // first largest key wins; with no values at all, both stay 0.
                    var maxInsert = 0;
                    var indexTemplate = 0;
                    foreach (var group in values.GroupBy(g => g.Key))
                    {
                        var count = group.Count();
                        if (count <= maxInsert) 
                            continue;
                        maxInsert = count;
                        indexTemplate = group.Key;
                    }
                    var tagPattern = "`" + tagsList[indexTemplate];
                    var tagAddress = tagRange.Tags.FirstOrDefault(t => t.Tag == tagsList[indexTemplate]);
                    if (tagAddress == null)
                        continue;
                    var tagTemplate = _worksheet.Cells[tagAddress.Address].Value as string;
                    var changingRow = _worksheet.Cells[tagAddress.Address].Start.Row;

                    if (tagTemplate == null)
                        continue;
                    // Rows are expanded only while the driving cell still holds its original
                    // backtick tag and there is more than one value, so a range already filled is
                    // not expanded again.
                    if (tagTemplate == tagPattern && maxInsert > 1)
                    {   
                        //insert rows
                        if (isNeedInsertRows)
                        {
                            // InsertRow copies the style of changingRow into the new rows;
                            // countAddedRows is later used to shift every drawing down.
                            _worksheet.InsertRow(changingRow + 1, maxInsert - 1, changingRow);
                            countAddedRows += maxInsert;
                        }
                        //fill in insert rows by formulas
                        for (int cols = _worksheet.Dimension.End.Column, col = 1; col <= cols; col++)
                            if ((_worksheet.Cells[changingRow, col].Formula != ""))
                                for (var row = 0; row <= maxInsert - 1; row++)
                                    _worksheet.Cells[changingRow + row, col].FormulaR1C1 = _worksheet.Cells[changingRow, col].FormulaR1C1;
                    }

                    //insert values
                    var ind = 0;
                    foreach (var tag in tagRange.Tags)
                    {
                        // ind advances once per entry of tagRange.Tags, the same order tagsList
                        // was built from, so it matches each tag to its Key.
                        var indexed = values.Where(o => o.Key == ind).ToList();
                        var col = _worksheet.Cells[tag.Address].Start.Column;
                        changingRow = _worksheet.Cells[tag.Address].Start.Row;

                        // For "[]" tags the cell is blanked first, so the plain-text check below
                        // treats it as empty text rather than a tag.
                        if (tag.Tag.Contains("[]"))
                        {
                            _worksheet.Cells[changingRow, col].Value = string.Empty;
                        }
                        foreach (var item in indexed)
                        {
                            // If the cell about to be written holds plain text, that text is
                            // copied one row down first. With a label L under the tag cell, the
                            // second value copies L to the next row before overwriting it, and so
                            // on, so L ends just below the last value.
                            tagTemplate = _worksheet.Cells[changingRow, col].Value as string;
                            if (tagTemplate != null && !tagTemplate.Contains("`"))  
                                _worksheet.Cells[changingRow + 1, col].Value = tagTemplate; 
                            //insert images
                            if (item.Value != null && item.Value.GetType().Name == "Bitmap")
                            {
                                try
                                {
                                    if (changingRow < 0 || col < 0)
                                        continue;
                                    _worksheet.Cells[changingRow, col].Value = string.Empty;
                                    changingRow = InsertImage(indexImg, (Bitmap)item.Value, changingRow, col);
                                    indexImg++;
                                    continue;
                                }
                                catch
                                {
                                    // After this message the loop falls through and stores the
                                    // bitmap object itself as the cell value.
                                    MessageBox.Show(Resources.ErrorInsertImage, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                            }
                            _worksheet.Cells[changingRow, col].Value = item.Value;
                            changingRow++;
                        }
                        ind++;
                    }
                }
                catch (PropertyException ex)
                {
                    // The failing range is abandoned but later ranges are still processed.
                    LogMessage = string.Format(Resources.ErrorInTemplate, ex.Data["Property"], ex.Data["Object"]);
                }
            }
            // Every drawing on the sheet is moved down by countAddedRows, whatever its position,
            // and its offsets are reset to zero.
            if (countAddedRows <= 0)    
                return;
            //move images and charts
            foreach (ExcelDrawing image in _worksheet.Drawings)
            {
                var row = image.From.Row;
                var col = image.From.Column;
                image.SetPosition(row + countAddedRows, 0, col, 0);
            }
        }

        /// <summary>
        /// Each workbook-level name becomes one TagRange, numbered in alphabetical name order. If
        /// the workbook has no names, the whole used area becomes a single range named "_1". Row
        /// insertion is enabled when the name contains a lowercase "n" anywhere. The rows and
        /// columns of every name are read on _worksheet. Any exception shows a message and returns
        /// null, which skips the fill while Run still saves.
        /// </summary>
        private List<TagRange> GetTagRanges()
        {
            var tagRanges = new List<TagRange>();
            List<ExcelNamedRange> workSheetNamedRanges;
            if (_workbook.Names.Count < 1)
            {
                workSheetNamedRanges = new List<ExcelNamedRange>();
                workSheetNamedRanges.Add(new ExcelNamedRange("_1", _worksheet, _worksheet, _worksheet.Dimension.Address, 0));
            }
            else
            {
                workSheetNamedRanges = _workbook.Names.OrderBy(n => n.Name).ToList();
            }
            var index = 0;
            foreach (var namedRange in workSheetNamedRanges)
            {
                try
                {
                    var isNeedInsertRows = namedRange.Name.Contains("n");

                    var addressStart = namedRange.Start.Row;
                    var addressEnd = namedRange.End.Row;
                    var colStart = namedRange.Start.Column;
                    var colEnd = namedRange.End.Column;
                    var tags = new List<TagAddress>();
                    for (var row = addressStart; row <= addressEnd; row++)
                        for (var col = colStart; col <= colEnd; col++)
                        {
                            var tag = _worksheet.Cells[row, col].Value as string;
                            // Only strings whose first character is a backtick are tags; every
                            // backtick is then removed from the stored tag text.
                            if (string.IsNullOrEmpty(tag) || tag.Substring(0,1) != "`")
                                continue;
                            tag = tag.Replace("`", "");
                            tags.Add(new TagAddress { Tag = tag, Address = _worksheet.Cells[row, col].Address });
                        }
                    tagRanges.Add(new TagRange{IndexRange = index, IsNeedInsertRows = isNeedInsertRows, Tags = tags});
                    index ++;
                }
                catch
                {
                    MessageBox.Show(Resources.ErrorRangeParsing, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return null;
                }
            }
            return tagRanges;
        }

        /// <summary>
        /// EPPlus drawing names must be unique, so callers pass a fresh index each time. The
        /// 1-based row is converted to EPPlus's zero-based position. The method returns To.Row + 2,
        /// the 1-based row just below the picture's bottom edge, or the unchanged row if adding the
        /// picture throws.
        /// </summary>
        private int InsertImage(int index, Image bitmap, int row, int column)
        {
            var name = "Image" + index.ToString();
            try
            {
                var picture = _worksheet.Drawings.AddPicture(name, bitmap);
                picture.SetPosition(row - 1, 0, column - 1, 0);
                return picture.To.Row + 2;
            }
            catch
            {
                return row;
            }
        }

        /// <summary>
        /// Blanks every cell whose text contains both a backtick and "[", scanning the used area
        /// from the last row upward.
        /// </summary>
        private void CleanSpecialTags()
        {
            int cols = _worksheet.Dimension.End.Column;
            for (int row = _worksheet.Dimension.End.Row; row >= 1; row--)
                for (int col = 1; col <= cols; col++)
                {
                    string val = _worksheet.Cells[row, col].Value as string;
                    if (!string.IsNullOrEmpty(val) && val.Contains("`") && val.Contains("["))
                        _worksheet.Cells[row, col].Value = string.Empty;
                }
        }

        /// <summary>
        /// Data source for the bracket-tag path and for AppPoints; it must be set before Run
        /// reaches either of them.
        /// </summary>
        public ChromatogramPackage Package { get; set; }

        /// <summary>
        /// Chooses which peaks fill the peak, level and group tables; see GetFilteredPeaks.
        /// </summary>
        public PeakFilter PeakFilter { get; set; }

        /// <summary>
        /// Width and Height are passed to Channel2BitmapConverter for every chart image.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Order matters. Single-cell tags are filled first, then the steps that insert rows, and
        /// then InsertRows expands the tables before InsertPeaks fills them. Images and points come
        /// last, so every search sees the rows as they are after all earlier insertions.
        /// </summary>
        private void InsertData()
        {
            _exportData = new ExportData(Package.Chromatogram);
            InsertSampleData();
            InsertUserParams();
            InsertChromatogramList("[ChromatogramCalibration]");
            InsertChromatogramList("[ChromatogramAverages]");
            InsertChromatogramNumbersString("[ChromatogramCalibrationString]");
            InsertChromatogramNumbersString("[ChromatogramAveragesString]");
            InsertRows();
            InsertPeaks();
            InsertIndividualPeak();
            InsertIndividualLevel();
            InsertImages(Package.Chromatogram.Channels, Width, Height);
            InsertPoints(Package.Chromatogram.Channels);
        }
        
        /// <summary>
        /// Replaces a cell only when its whole text equals "[Key]" for one of the sample Xparams,
        /// so cells that merely contain a key are left alone.
        /// </summary>
        private void InsertSampleData()
        {
            var cols = _worksheet.Dimension.End.Column;
            for (var row = _worksheet.Dimension.End.Row; row >= 1; row--)
                for (var col = 1; col <= cols; col++)
                {
                    var tag = _worksheet.Cells[row, col].Value;
                    if (tag == null) continue;
                    var param = _exportData.Xparams.FirstOrDefault(p => string.Format("[{0}]", p.Key) == tag.ToString());
                    if (param != null)
                        _worksheet.Cells[row, col].Value = param.Value;
                }
        }

        /// <summary>
        /// Both tags must be present; rows come from the [UserParam] cell. For each extra whose
        /// Group contains "Input", the name and value are written and a row is inserted below, so
        /// the next extra lands in the new row and one empty row follows the last. With no matching
        /// extras, the tag text stays.
        /// </summary>
        private void InsertUserParams()
        {
            var tagAddresses = GetAddressByTag(_worksheet, "[UserParam]");
            var tagAddressesValue = GetAddressByTag(_worksheet, "[UserParamValue]");

            if (string.IsNullOrEmpty(tagAddresses) || string.IsNullOrEmpty(tagAddressesValue)) 
                return;
            
            var startRow = _worksheet.Cells[tagAddresses].Start.Row;
            var colUserParam = _worksheet.Cells[tagAddresses].Start.Column;
            var colUserParamValue = _worksheet.Cells[tagAddressesValue].Start.Column;

            var i = 0;
            foreach (var extra in Package.Chromatogram.Extras.Where(extra => extra.Group != null && extra.Group.Contains("Input")))
            {
                _worksheet.Cells[startRow + i, colUserParam].Value = extra.Name;
                _worksheet.Cells[startRow + i, colUserParamValue].Value = extra.Value;
                _worksheet.InsertRow(startRow + i + 1, 1);
                i++;
            }
        }

        /// <summary>
        /// Lists chromatograms by AnalyseDate, keeping calibration or analysis ones according to
        /// the tag, one per row, and inserts a row with startRow's style after each. Three matches
        /// fill three rows and push the content below down by three.
        /// </summary>
        private void InsertChromatogramList(string tag)
        {
            var tagAddresses = GetAddressByTag(_worksheet, tag);
            if (string.IsNullOrEmpty(tagAddresses))
                return;
            var startRow = _worksheet.Cells[tagAddresses].Start.Row;
            var startCol = _worksheet.Cells[tagAddresses].Start.Column;
            var i = 0;
            foreach (var chromatogram in Package.AllChromatograms.OrderBy(c => c.AnalyseDate))
            {
                if (tag.Contains("ChromatogramCalibration") && chromatogram.Purpose != ChromatogramPurpose.Calibration)
                    continue;
                if (tag.Contains("ChromatogramAverages") && chromatogram.Purpose != ChromatogramPurpose.Analysis)
                    continue;
                _worksheet.Cells[startRow + i, startCol].Value = string.Format("{0:yyyy-MM-dd HH:mm:ss}  №{1}", chromatogram.AnalyseDate, chromatogram.Number);
                _worksheet.InsertRow(startRow + i + 1, 1, startRow);
                i++;
            }
        }

        /// <summary>
        /// Collects matching numbers into one cell: numbers 5, 7 and 9 give "№ 5, 7, 9" once the
        /// trailing ", " is cut off. With no match, the cell becomes "№ ".
        /// </summary>
        private void InsertChromatogramNumbersString(string tag)
        {
            var tagAddresses = GetAddressByTag(_worksheet, tag);
            if (string.IsNullOrEmpty(tagAddresses))
                return;
            var startRow = _worksheet.Cells[tagAddresses].Start.Row;
            var startCol = _worksheet.Cells[tagAddresses].Start.Column;
            var numberString = "№ ";
            foreach (var chromatogram in Package.AllChromatograms.OrderBy(c => c.AnalyseDate))
            {
                if (tag.Contains("ChromatogramCalibration") && chromatogram.Purpose != ChromatogramPurpose.Calibration)
                    continue;
                if (tag.Contains("ChromatogramAverages") && chromatogram.Purpose != ChromatogramPurpose.Analysis)
                    continue;
                numberString += string.Format("{0}, ", chromatogram.Number);
            }
            if(numberString.Contains(", "))
                numberString = numberString.Remove(numberString.LastIndexOf(", ", StringComparison.Ordinal));
            _worksheet.Cells[startRow , startCol].Value = numberString;
        }

        /// <summary>
        /// For each table prefix, the sheet is scanned from the bottom up so insertions do not
        /// shift rows still to be visited. In each row, the first cell holding the prefix without a
        /// comma gets count - 1 rows inserted below it, and break then moves to the row above. Four
        /// filtered peaks on a row with "[PeakName]" and "[PeakArea]" add three rows once. Levels
        /// and groups use their full counts.
        /// </summary>
        private void InsertRows()
        {
            List<Xpeak> xpeaks = new List<Xpeak>();
            var count = 0;
            foreach (var t in Tables)
            {
                switch (t)
                {
                    case "[Peak":
                        xpeaks = _exportData.Xpeaks;
                        count = GetFilteredPeaks(xpeaks, PeakFilter).ToList().Count;
                        break;
                    case "[Level":
                        xpeaks = _exportData.Xlevels;
                        count = xpeaks.Count;
                        break;
                    case "[Group":
                        xpeaks = _exportData.Xgroups;
                        count = xpeaks.Count;
                        break;
                }
                // A null list ends the whole method, so later prefixes are not expanded either.
                if (xpeaks == null)
                    return;
                var colsTemplate = _worksheet.Dimension.End.Column;
                for (var row = _worksheet.Dimension.End.Row; row >= 1; row--)
                    for (var col = 1; col <= colsTemplate; col++)
                    {
                        var tag = _worksheet.Cells[row, col].Value as string;
                        if (string.IsNullOrEmpty(tag) || !tag.Contains(t) || tag.Contains(","))
                            continue;
                        _worksheet.InsertRow(row + 1, count - 1, row);
                        break;
                    }
            }
        }

        /// <summary>
        /// Scans top-down for each prefix and writes the matching Xparam of each filtered peak into
        /// consecutive rows, starting at the tag cell and copying its number format. i advances
        /// only when a peak has the key, so missing keys leave no gaps. Comma tags also pass the
        /// Contains test but match no "[Key]", so they stay for InsertIndividualPeak.
        /// </summary>
        private void InsertPeaks()
        {
            var xpeaks = new List<Xpeak>();
            foreach (var t in Tables)
            {
                switch (t)
                {
                    case "[Peak":
                        xpeaks = _exportData.Xpeaks;
                        break;
                    case "[Level":
                        xpeaks = _exportData.Xlevels;
                        break;
                    case "[Group":
                        xpeaks = _exportData.Xgroups;
                        break;
                }
                var colsTemplate = _worksheet.Dimension.End.Column;
                var rowsTemplate = _worksheet.Dimension.End.Row;
                var peaks = GetFilteredPeaks(xpeaks, PeakFilter);
                var xpks = peaks as IList<Xpeak> ?? peaks.ToList();
                for (var row = 1; row <= rowsTemplate; row++)
                    for (var col = 1; col <= colsTemplate; col++)
                    {
                        var tag = _worksheet.Cells[row, col].Value as string;
                        if (string.IsNullOrEmpty(tag) || !tag.Contains(t))
                            continue;
                        var i = 0;
                        foreach (var peak in xpks)
                        {
                            _worksheet.Cells[row + i, col].Style.Numberformat.Format = _worksheet.Cells[row, col].Style.Numberformat.Format;
                            if (_worksheet.Cells[row, col].Formula != "")
                            {
                                _worksheet.Cells[row+i, col].FormulaR1C1 = _worksheet.Cells[row, col].FormulaR1C1;
                            }
                            else
                            {
                                var param = peak.Xparams.FirstOrDefault(p => string.Format("[{0}]", p.Key) == tag.ToString());
                                if (param != null)
                                {
                                    _worksheet.Cells[row + i, col].Value = param.Value;
                                    i++;
                                }
                            }
                        }
                    }
            } 
        }

        /// <summary>
        /// Handles single-peak tags of the form "[Key,Name]" or "[Key,Name,Detector]". For example,
        /// "[PeakArea,P1,D1]" gives the key "PeakArea", the name "P1" and the detector "D1". The
        /// first unfiltered peak named P1 on detector D1, or on any detector when none is given,
        /// supplies its "PeakArea" value. Keys here are compared without brackets.
        /// </summary>
        private void InsertIndividualPeak()
        {
            var xpeaks = _exportData.Xpeaks;
            if (xpeaks == null)
                return;
            var colsTemplate = _worksheet.Dimension.End.Column;
            var rowsTemplate = _worksheet.Dimension.End.Row;
            for (var row = 1; row <= rowsTemplate; row++)
                for (var col = 1; col <= colsTemplate; col++)
                {
                    var tag = _worksheet.Cells[row, col].Value as string;
                    if (string.IsNullOrEmpty(tag) || !tag.Contains(",") || !tag.Contains("[Peak"))
                        continue;
                    var temp = tag.Replace("[", "").Replace("]", "").Split(',');
                    if (temp.Length < 2) continue;
                    var detector = temp.Length >= 3 ? temp[2] : string.Empty;
                    var name = temp[1];
                    var tempTag = temp[0];
                    var peak = xpeaks.FirstOrDefault(p => p.Name == name && (p.Detector == detector || string.IsNullOrEmpty(detector)));
                    if (peak == null) continue;
                    var param = peak.Xparams.FirstOrDefault(p => p.Key == tempTag);
                    if (param != null)
                        _worksheet.Cells[row, col].Value = param.Value;
                }
        }

        /// <summary>
        /// Parses tags the same way as InsertIndividualPeak but writes every matching level into
        /// consecutive rows below the tag cell, without inserting rows. i advances even when a
        /// level lacks the key, leaving that cell unchanged.
        /// </summary>
        private void InsertIndividualLevel()
        {
            var xpeaks = _exportData.Xlevels;
            if (xpeaks == null)
                return;
            var colsTemplate = _worksheet.Dimension.End.Column;
            var rowsTemplate = _worksheet.Dimension.End.Row;
            for (var row = 1; row <= rowsTemplate; row++)
                for (var col = 1; col <= colsTemplate; col++)
                {
                    var tag = _worksheet.Cells[row, col].Value as string;
                    if (string.IsNullOrEmpty(tag) || !tag.Contains(",") || !tag.Contains("[Level"))
                        continue;
                    var temp = tag.Replace("[", "").Replace("]", "").Split(',');
                    if (temp.Length < 2) continue;
                    var detector = temp.Length >= 3 ? temp[2] : string.Empty;
                    var name = temp[1];
                    var tempTag = temp[0];
                    var peaks = xpeaks.Where(p => p.Name == name && (p.Detector == detector || string.IsNullOrEmpty(detector)));
                    var i = 0;
                    foreach (var xpeak in peaks)
                    {
                        var param = xpeak.Xparams.FirstOrDefault(p => p.Key == tempTag);
                        if (param != null)
                            _worksheet.Cells[row + i, col].Value = param.Value;
                        i++;   
                    }  
                }
        }

        /// <summary>
        /// Clears the first "[Image]" cell and stacks one chart per integrable channel downward
        /// from it, each starting on the row InsertImage returns below the previous one.
        /// </summary>
        private void InsertImages(Channels channels, int width, int height)
        {
            var tagAddresses = GetAddressByTag(_worksheet, "[Image]");
            if(string.IsNullOrEmpty(tagAddresses))
                return;
            _worksheet.Cells[tagAddresses].Value = string.Empty;
            var i = 0;
            var start = _worksheet.Cells[tagAddresses].Start.Row;
            var col = _worksheet.Cells[tagAddresses].Start.Column;
            foreach (var channel in channels.Where(c => c.IsIntegrable))
            {
                var chromatogramImage = new Channel2BitmapConverter(channel, width, height);
                start = InsertImage(i, chromatogramImage.Image, start, col);
                i++;
            }     
        }

        /// <summary>
        /// For each integrable channel, writes a name row, then time and sample pairs in two
        /// columns, then a blank row, overwriting cells below without inserting rows. With
        /// frequency 10, StartTime 2 and i = 600, t = 2 + 600 / 600 = 3.
        /// </summary>
        private void InsertPoints(Channels channels)
        {
            var tagAddresses = GetAddressByTag(_worksheet, "[Points]");
            if (string.IsNullOrEmpty(tagAddresses))
                return;
            _worksheet.Cells[tagAddresses].Value = string.Empty;
            var start = _worksheet.Cells[tagAddresses].Start.Row;
            var col = _worksheet.Cells[tagAddresses].Start.Column;
            foreach (var channel in channels.Where(c => c.IsIntegrable))
            {
                _worksheet.Cells[start, col].Value = channel.Name;
                start++;
                double frequency = channel.Samples.Frequency;
                double startTime = channel.Samples.StartTime;
                var i = 0;
                foreach (var point in channel.Samples.Data)
                {
                    var t = startTime + i / (frequency * 60);
                    _worksheet.Cells[start, col].Value = t;
                    _worksheet.Cells[start, col + 1].Value = point;
                    i ++;
                    start++;
                }
                start++;  
            } 
        }

        /// <summary>
        /// Returns the address of the first cell, row by row, whose text contains the tag and no
        /// comma, or an empty string, which every caller treats as absent.
        /// </summary>
        private static string GetAddressByTag(ExcelWorksheet worksheet, string tag)
        {
            for (var row = 1; row <= worksheet.Dimension.End.Row; row++)
                for (var col = 1; col <= worksheet.Dimension.End.Column; col++)
                {
                    var val = worksheet.Cells[row, col].Value as string;
                    if (val != null && (val.Contains(tag) && !val.Contains(",")))
                        return worksheet.Cells[row, col].Address;
                }
            return string.Empty;
        }

        /// <summary>
        /// PeakFilter.All and Permanent sort by TimeSet, and the two "Conc" variants also require a
        /// positive Concentration. AllPeaks and PeaksConcNotZero keep peaks with points and sort by
        /// TimeCalc. Any other value keeps every peak, sorted by OrdinalNumber and then TimeSet.
        /// The result is lazy and is evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<Xpeak> GetFilteredPeaks(List<Xpeak> xpeaks, PeakFilter peakFilter)
        {
            switch (peakFilter)
            {
                case PeakFilter.All:
                    return xpeaks.OrderBy(p => p.TimeSet);
                    
                case PeakFilter.Permanent:
                    return xpeaks.Where(p => p.IsPermanent).OrderBy(p => p.TimeSet);
                    
                case PeakFilter.PermanentConcNotZero:
                    return xpeaks.Where(p => p.IsPermanent && p.Concentration > 0).OrderBy(p => p.TimeSet);
                    
                case PeakFilter.AllPeaks:
                    return xpeaks.Where(p => p.IsPointsExists).OrderBy(p => p.TimeCalc);
                    
                case PeakFilter.PeaksConcNotZero:
                    return xpeaks.Where(p => p.IsPointsExists && p.Concentration > 0).OrderBy(p => p.TimeCalc);
                    
                default:
                    return xpeaks.OrderBy(p => p.OrdinalNumber).ThenBy(p => p.TimeSet);
            }
        }

        /// <summary>
        /// Reuses the points sheet if it already exists, writing over its cells without clearing
        /// them. Integrable channels come first, then the rest, each group sorted by name. Each
        /// channel takes two columns: its name in row 1, captions in row 2 and data from row 3.
        /// Channels A and B use columns 1–2 and 3–4.
        /// </summary>
        private void AppPoints()
        {
            if (!IsAddPoints)
                return;
            var sheetName = global::Export2Excel.Properties.Resources.ChromatogramPoints;
            var worksheet = _workbook.Worksheets[sheetName] ?? _workbook.Worksheets.Add(sheetName);
            var chromatogram = Package.Chromatogram;
            var col = 1;
            foreach (var channel in chromatogram.Channels.OrderByDescending(c => c.IsIntegrable).ThenBy(c => c.Name))
            {
                var row = 3;
                worksheet.Cells[1, col].Value = channel.Name;
                worksheet.Cells[2, col].Value = Properties.Resources.PointsTime;
                worksheet.Cells[2, col + 1].Value = Properties.Resources.Response;
                var i = 0;
                foreach (var point in channel.Samples.Data)
                {
                    var time = (double)i / (channel.Samples.Frequency * 60) + channel.Samples.StartTime;
                    worksheet.Cells[row, col].Value = time;
                    worksheet.Cells[row, col + 1].Value = point;
                    row ++;
                    i ++;
                }
                col += 2;
            }
        }
    }
}
