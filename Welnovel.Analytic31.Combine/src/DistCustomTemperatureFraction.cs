/*
 * Reads custom boiling-temperature fraction bounds from the first worksheet of an xlsx file, with
 * the begin bound in column A and the end bound in column B. Decompose turns each cell into a
 * number plus flags for a plus sign or a start or end of boiling marker. Each usable row becomes
 * an instance with a display name. GetTemperatureFraction later resolves an instance against one
 * chromatogram's minimum and maximum temperature. It replaces markers with those limits, swaps
 * reversed bounds, and stretches plus-marked fractions to the maximum, giving them the residue as
 * undetected concentration. The private flags set at load time are read only by
 * GetTemperatureFraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;
using System.IO;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Гранулярность ТФК в распределении для подсчета.
    /// </summary>
    public class DistCustomTemperatureFraction
    {
        /// <summary>
        /// Конструктор с целыми параметрами.
        /// </summary>
        public DistCustomTemperatureFraction(
            string customName,
            double beginTemperature, double endTemperature,
            bool beginTemperatureIsStartBoiling, bool endTemperatureIsStartBoiling,
            bool beginTemperatureIsEndBoiling, bool endTemperatureIsEndBoiling,
            bool beginTemperatureWithPlus, bool endTemperatureWithPlus)
        {
            // Values are stored as given with no checks, so begin may exceed end and either bound
            // may be NaN or an extreme value. GetTemperatureFraction resolves those cases later.
            CustomName = customName;
            BeginTemperature = beginTemperature;
            EndTemperature = endTemperature;
            BeginTemperatureIsStartBoiling = beginTemperatureIsStartBoiling;
            EndTemperatureIsStartBoiling = endTemperatureIsStartBoiling;
            BeginTemperatureIsEndBoiling = beginTemperatureIsEndBoiling;
            EndTemperatureIsEndBoiling = endTemperatureIsEndBoiling;
            BeginTemperatureWithPlus = beginTemperatureWithPlus;
            EndTemperatureWithPlus = endTemperatureWithPlus;
        }

        /// <summary>
        /// Загрузка списка вариантов ТФК из файла.
        /// </summary>
        /// <param name="xlsxFile">Имя файла.</param>
        /// <param name="error">Текст возможной ошибки при загрузке.</param>
        /// <returns>Список загруженных ТФК.</returns>
        public static List<DistCustomTemperatureFraction> GetCustomTemperatureFractionsFromFile(string xlsxFile, out string error)
        {
            // The error starts empty, so callers can test it with string.IsNullOrEmpty after any
            // return.
            error = "";
            List<DistCustomTemperatureFraction> resultList = new List<DistCustomTemperatureFraction>();

            // A null or empty path is not an error here: an empty list comes back with an empty
            // error text.
            if (string.IsNullOrEmpty(xlsxFile))
            {
                return resultList;
            }

            // A missing file is reported before any attempt to open it.
            if (!File.Exists(xlsxFile))
            {
                error = @"The file does not exist.";
                return resultList;
            }

            var excelPackage = new ExcelPackage();
            try
            {
                excelPackage = new ExcelPackage(new FileInfo(xlsxFile));
                // Only the first worksheet is read. A workbook with no sheets returns an empty
                // list and leaves error empty.
                var worksheet = excelPackage.Workbook.Worksheets.FirstOrDefault();
                if (worksheet == null)
                {
                    return resultList;
                }

                // Dimension is null for a sheet without cells, which maps to 0 and produces the
                // no-data error.
                int lastRow = worksheet.Dimension?.End?.Row ?? 0;
                if (lastRow < 1)
                {
                    error = @"The file does not contain data.";
                    return resultList;
                }

                // Rows are 1-based and every row is tried. A header row is skipped only because
                // neither of its cells parses as a number or holds a boiling marker.
                for (int i = 1; i <= lastRow; i++)
                {
                    string cellA = string.Empty;
                    try
                    {
                        // Backticks are stripped, so `80 reads as 80. If reading either cell
                        // throws, the whole row is skipped.
                        cellA = (worksheet.Cells[i, 1].Value?.ToString() ?? string.Empty).Replace("`", string.Empty);
                    }
                    catch 
                    {
                        continue;
                    }
                    
                    string cellB = string.Empty;
                    try
                    {
                        cellB = (worksheet.Cells[i, 2].Value?.ToString() ?? string.Empty).Replace("`", string.Empty);
                    }
                    catch 
                    {
                        continue;
                    }
                    
                    // Both cells go through the same parsing, so a plus sign or boiling marker
                    // means the same thing in column A as in column B.
                    Decompose(cellA,
                        out bool abeginTemperatureExist, out double abeginTemperature, out bool abeginTemperatureWithPlus, out bool abeginTemperatureIsStartBoiling, out bool abeginTemperatureIsEndBoiling);

                    Decompose(cellB,
                        out bool aendTemperatureExist, out double aendTemperature, out bool aendTemperatureWithPlus, out bool aendTemperatureIsStartBoiling, out bool aendTemperatureIsEndBoiling);
                    
                    // A row is kept when at least one cell holds a number or a boiling marker.
                    if (abeginTemperatureExist | aendTemperatureExist)
                    {
                        // Name rules: A=80, B=120 gives "80 - 120"; B=60 alone gives "&lt; 60";
                        // A=180 alone gives "180+", and a plus is not added twice if A already has
                        // one.
                        string customName = aendTemperatureExist ? (abeginTemperatureExist ? cellA + @" - " + cellB : @"&lt; " + cellB) : cellA + (abeginTemperatureWithPlus ? null : @"+");

                        // A missing begin becomes double.MinValue and is also flagged as start of
                        // boiling at the next steps, so GetTemperatureFraction replaces it with
                        // minT.
                        double beginTemperature = abeginTemperatureExist ? abeginTemperature : double.MinValue;
                        // A missing end becomes double.MaxValue and is flagged as with-plus below,
                        // so it is later replaced by maxT plus 1e-10 and receives the residue.
                        double endTemperature = aendTemperatureExist ? aendTemperature : double.MaxValue;
                        bool beginTemperatureIsStartBoiling = !abeginTemperatureExist | abeginTemperatureIsStartBoiling;
                        bool endTemperatureIsStartBoiling = aendTemperatureIsStartBoiling;
                        bool beginTemperatureIsEndBoiling = abeginTemperatureIsEndBoiling;
                        bool endTemperatureIsEndBoiling = aendTemperatureIsEndBoiling;
                        bool beginTemperatureWithPlus = abeginTemperatureWithPlus;
                        bool endTemperatureWithPlus = !aendTemperatureExist | aendTemperatureWithPlus;

                        // Example: A=80 with B empty gives the name 80+, begin 80, end MaxValue
                        // and EndTemperatureWithPlus true. A=SB with B=EB gives NaN for both
                        // bounds, with the start-boiling flag on begin and the end-boiling flag on
                        // end.
                        resultList.Add(new DistCustomTemperatureFraction(customName,
                            beginTemperature, endTemperature,
                            beginTemperatureIsStartBoiling, endTemperatureIsStartBoiling,
                            beginTemperatureIsEndBoiling, endTemperatureIsEndBoiling,
                            beginTemperatureWithPlus, endTemperatureWithPlus));
                    }
                }

                // When no row qualified, error describes the expected two-column layout, but the
                // empty list is still returned.
                if (resultList.Count() < 1)
                {
                    error = "The file does not contain data of the specified format: \n" +
                        "|&nbsp;|&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;A&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;|&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;B&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;|\n" +
                        "|1| Start Temperature | End Temperature |";
                }

                return resultList;
            }
            catch (Exception ex)
            {
                // If an exception occurs, its message becomes the error text, falling back to a
                // generic text when the message is empty. Rows added before the exception are
                // still returned.
                var z = ex?.Message ?? "";
                error = string.IsNullOrEmpty(z) ? @"Error reading file." : z;
                return resultList;
            }
            finally
            {
                // Runs on every path, including the early returns inside the try, so the opened
                // package is always disposed.
                excelPackage.Dispose();
            }
        }

        /// <summary>
        /// Получение варианта ТФК для расчета в распределении
        /// </summary>
        /// <param name="chromUid">Уид хроматограммы для которой идет расчет (для распознавания типа).</param>
        /// <param name="minT">Минимальная темп для данного хроматографа.</param>
        /// <param name="maxT">Максимальная темп для этого хроматографа.</param>
        /// <param name="residue">Остаток.</param>
        /// <returns>Вариант ТФК для расчета с учетом границ.</returns>
        public DistTemperatureFraction GetTemperatureFraction(string chromUid, double minT, double maxT, double residue)
        {
            // Begin from the stored bounds, which the boiling flags below may override.
            double correctedBegin = BeginTemperature;
            double correctedEnd = EndTemperature;

            double minTemperature = minT;
            // The upper limit is nudged 1e-10 above maxT so that the value maxT itself lies
            // strictly below it.
            double maxTemperature = maxT + 1e-10;

            // Boiling markers override the stored numbers. The checks run in order and later ones
            // win, so a bound flagged as both start and end of boiling ends at the maximum.
            if (BeginTemperatureIsStartBoiling)
            {
                correctedBegin = minTemperature;
            }
                
            if (BeginTemperatureIsEndBoiling)
            {
                correctedBegin = maxTemperature;
            }
                
            if (EndTemperatureIsStartBoiling)
            {
                correctedEnd = minTemperature;
            }
                
            if (EndTemperatureIsEndBoiling)
            {
                correctedEnd = maxTemperature;
            }

            // The fraction name is passed on upper-cased.
            string name = CustomName.ToUpper();

            // Equals compares the two double values. Example: begin and end both SB gives minT to
            // minT, which is returned as a zero-width fraction unless either bound has a plus. In
            // that case the end moves to the maximum and the fraction takes the residue.
            if (Equals(correctedBegin, correctedEnd))
            {
                bool isUndTemp = BeginTemperatureWithPlus | EndTemperatureWithPlus;

                return new DistTemperatureFraction(chromUid, name, correctedBegin, isUndTemp ? maxTemperature : correctedEnd)
                {
                    UndetectedConcentration = isUndTemp ? residue : 0.0
                };
            }

            bool reverse = false;
            bool isUndetected = false;

            // When begin is above end and begin has a plus, A=200+ with B=100 becomes 100 to the
            // maximum with the residue. Without the plus, the bounds are swapped, so A=200 with
            // B=100 becomes 100 to 200.
            if (correctedBegin > correctedEnd)
            {
                if (BeginTemperatureWithPlus)
                {
                    correctedBegin = correctedEnd;
                    correctedEnd = maxTemperature;
                    isUndetected = true;
                }
                else
                {
                    reverse = true;
                }
            }
            else
            {
                // A plus on the end opens the fraction to the maximum. Example: A=80 with B empty,
                // minT 30 and maxT 400 gives 80 to 400+1e-10, with UndetectedConcentration set to
                // the residue.
                if (EndTemperatureWithPlus)
                {
                    isUndetected = true;
                    correctedEnd = maxTemperature;
                }
            }

            if (reverse)
            {
                double temp = correctedBegin;
                correctedBegin = correctedEnd;
                correctedEnd = temp;
            }

            var dtf = new DistTemperatureFraction(chromUid, name, correctedBegin, correctedEnd);
            // Only fractions opened up to the maximum receive the residue. Other fractions leave
            // UndetectedConcentration unassigned here.
            if (isUndetected)
            {
                dtf.UndetectedConcentration = residue;
            }

            return dtf;
        }

        /// <summary>
        /// withPlus is set when the cell has a plus sign, and the boiling flags come from marker
        /// substrings in the upper-cased text. isExist is true when the text, minus its first plus,
        /// parses as a double in the current culture, or when a marker is present. value is NaN
        /// whenever nothing parsed or a marker was found, so a marker beats any number in the same
        /// cell.
        /// </summary>
        private static void Decompose(string cell,
            out bool isExist, out double value, out bool withPlus, out bool isStartBoiling, out bool isEndBoiling)
        {
            int x = cell.IndexOf('+');

            withPlus = x > -1;

            string uCell = cell.ToUpper();

            isStartBoiling = uCell.Contains("��") || uCell.Contains("NK") || uCell.Contains("SB");
            isEndBoiling = uCell.Contains("��") || uCell.Contains("KK") || uCell.Contains("EB");
            
            // Examples: 180+ gives 180 with withPlus set; SB gives isExist true with value NaN; an
            // empty cell gives isExist false.
            isExist = double.TryParse(withPlus ? cell.Remove(x, 1) : cell, out value) | isStartBoiling | isEndBoiling;
            if (!isExist | isStartBoiling | isEndBoiling)
            {
                value = double.NaN;
            }
        }

        /// <summary>
        /// Кастомное имя ТФК для формирования группы во временном распределении
        /// </summary>
        public string CustomName { get; }

        /// <summary>
        /// Начальная температура границы варианта ТФК для подсчета в распределении.
        /// </summary>
        public double BeginTemperature { get; protected set; }

        /// <summary>
        /// Конечная температура границы варианта ТФК для подсчета в распределении
        /// </summary>
        public double EndTemperature { get; protected set; }

        /// <summary>
        /// Флаг начала границы варианта ТФК как начала кипения.
        /// </summary>
        private bool BeginTemperatureIsStartBoiling { get; set; }

        /// <summary>
        /// Флаг конца границы варианта ТФК как начала кипения.
        /// </summary>
        private bool EndTemperatureIsStartBoiling { get; set; }

        /// <summary>
        /// Флаг начала границы варианта ТФК как конца кипения.
        /// </summary>
        private bool BeginTemperatureIsEndBoiling { get; set; }

        /// <summary>
        /// Флаг конца границы варианта ТФК как конца кипения.
        /// </summary>
        private bool EndTemperatureIsEndBoiling { get; set; }

        /// <summary>
        /// Флаг значения ТФК с плюсом - значимые фракции
        /// </summary>
        private bool BeginTemperatureWithPlus { get; set; }

        /// <summary>
        /// Флаг сразу двойного конца границы варианта ТФК, т.е. конец + "+".
        /// </summary>
        private bool EndTemperatureWithPlus { get; set; }
    }
}
