/*
 * Looks up critical values of the Student t and Fisher F distributions from tab-separated tables
 * stored as resources. Each table is parsed once on first use and cached: Student in one field,
 * Fisher by percent. A value is read directly when both the row and column headers match. When one
 * header is missing, the value is interpolated linearly along the other axis from headers that
 * parse as integers, holding the end values outside the table, and NaN is returned when no lookup
 * is possible.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference
{
    using Properties;

    public static class Statistics
    {
        /// <summary>
        /// Keyed by the percent argument. A percent with no matching resource caches an empty
        /// table, so later calls return NaN without loading again.
        /// </summary>
        private static readonly Dictionary<double, TabRows> Fishers = new Dictionary<double, TabRows>();
        private static TabRows       _student;
        private const  double        NotFound = double.NaN;

        private static TabRows GetTable(string name)
        {
            name = Resources.ResourceManager.GetString(name);
            // A missing or empty resource yields an empty table, which both lookups turn into NaN.
            // Otherwise the text is split on tabs.
            return string.IsNullOrEmpty(name) ? new TabRows() : new TabRows(new StringReader(name), '\t', true);
        }

        public static double Student(int number, int percent)
        {
            if (_student == null) _student = GetTable("Student");

            if (_student.Count <= 0)
            {
                return NotFound;
            }

            // Columns are named by the percent as invariant text, e.g. 95 becomes "95".
            int col = _student.Col(percent.ToString(CultureInfo.InvariantCulture));
            if (col < 0)
            {
                return NotFound;
            }

            // Rows are found by matching number against column 0.
            int row = _student.Row(number.ToString(CultureInfo.InvariantCulture), 0);
            if (row >= 0)
            {
                return _student[row, col].AsDouble() ?? NotFound;
            }

            // With no exact row, each row with an integer in column 0 and a number in col becomes
            // a point. For example, rows 10 → 3.0 and 20 → 2.0 give 15 → 2.5, and numbers past the
            // last row get the last value.
            return new LinearChange(_student.Select(r => new {r, o = r[0].AsInteger()})
                                            .Select(c => new {c, v = c.r[col].AsDouble()})
                                            .Where(c => c.c.o.HasValue && c.v.HasValue)
                                            .Select(c => new KeyValuePair<double, double>(c.c.o.Value, c.v.Value)),
                                    Extrapolation.Const)
                .Time2Value(number);
        }

        public static double Fisher(int number1, int number2, double percent)
        {
            TabRows fisher;
            if (!Fishers.TryGetValue(percent, out fisher))
            {
                // The resource name comes from percent, e.g. 99.9 gives "Fisher_99_9" and 95 gives
                // "Fisher_95".
                Fishers.Add(percent, fisher = GetTable("Fisher_" + percent.ToString(CultureInfo.InvariantCulture).Replace('.', '_')));
            }

            if (fisher.Count <= 0)
            {
                return NotFound;
            }

            // number1 selects a row by column 0, and number2 selects a column by its header.
            int row = fisher.Row(number1.ToString(CultureInfo.InvariantCulture), 0);
            int col = fisher.Col(number2.ToString(CultureInfo.InvariantCulture));

            if (row >= 0 && col >= 0)
            {
                return fisher[row, col].AsDouble() ?? NotFound;
            }
            // Only the row matched, so the value is interpolated across the integer column headers
            // at number2.
            if (row >= 0)
            {
                return new LinearChange(
                    fisher.ColNames.Select(h => new {h, o = h.AsInteger()})
                          .Select(c => new {c, v = fisher[row, fisher.Col(c.h)].AsDouble()})
                          .Where(c => c.c.o.HasValue && c.v.HasValue)
                          .Select(c => new KeyValuePair<double, double>(c.c.o.Value, c.v.Value)),
                    Extrapolation.Const).Time2Value(number2);
            }
            // Only the column matched, so the value is interpolated down the rows at number1.
            if (col >= 0)
            {
                return new LinearChange(
                    fisher.Select(r => new {r, o = r[0].AsInteger()})
                          .Select(c => new {c, v = c.r[col].AsDouble()})
                          .Where(c => c.c.o.HasValue && c.v.HasValue)
                          .Select(c => new KeyValuePair<double, double>(c.c.o.Value, c.v.Value)),
                    Extrapolation.Const).Time2Value(number1);
            }

            // Neither header matched, and no two-way interpolation is done.
            return NotFound;
        }
    }
}
