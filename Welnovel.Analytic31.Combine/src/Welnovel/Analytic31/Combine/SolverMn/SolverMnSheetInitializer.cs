/*
 * Builds a spreadsheet-like model of a mixture calculation in an ExcellSheet: fixed inputs and
 * masks near rows 45-58, derived shares in rows 63-84, a two-variable polynomial table per
 * component (rows 89-231), normalised signals (233-244), a volume block (246-279) and correction
 * tables (281-392). Every formula is registered by cell name, and all state lives in the sheet
 * that is passed in; cols_vals is the only static data. Init must run first, because ChangeCells
 * reads computed values from rows 272-275. ChangeCells then freezes or rewrites some of those
 * cells and replaces the k272 range formula.
 */
using Welnovel.Analytic31.Combine.SolverMn.ExcellEmu;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.SolverMn
{
    /// <summary>
    /// Класс для инициализации
    /// таблицы эмуляции Excell
    /// таблицей расчета смесей
    /// SPR_SolverMN
    /// </summary>
    public static class SolverMnSheetInitializer
    {
        /// <summary>
        /// Реализация формулы
        /// pow
        /// применяемой в некоторых ячеечных формулах 
        /// концентратомера
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        static double Pow(double x, double y)
        {
            //0 в 0-ой степени является неопределенным значением.
            //Соответственно по таким формулам - вычисления NaN
            if (x == 0 && y == 0)
                return double.NaN;

            // Every pair other than (0, 0) goes to Math.Pow unchanged, so Pow(0, 2) is 0 and
            // Pow(2, 0) is 1. A NaN from here spreads through every product and sum that uses it.
            return Math.Pow(x, y);
        }

        /// <summary>
        /// Column letters are single lowercase characters, and their position in this string sets
        /// the column order. A letter that is not here gets IndexOf -1 in EnumerateColumns and
        /// Columns.
        /// </summary>
        static string cols_vals = "abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Конструирование имени ячейки
        /// </summary>
        /// <param name="column"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static string CellName(string column, int row)
        {
            // For example, CellName("b", 45) gives "b45". All sheet lookups in this class use
            // names built this way.
            return string.Format("{0}{1}", column, row);
        }

        /// <summary>
        /// Конструирование имени ячейки
        /// </summary>
        /// <param name="column"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static string CellName(char column, int row)
        {
            // Same result as the string overload, for columns produced by EnumerateColumns, e.g.
            // ('g', 201) gives "g201".
            return string.Format("{0}{1}", column, row);
        }

        /// <summary>
        /// Получение последовательных столбцов [start..end]
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static IEnumerable<char> EnumerateColumns(string start, string end)
        {
            // This is an iterator, so nothing runs until the caller enumerates it. A start letter
            // missing from cols_vals gives -1 and reading cols_vals[-1] throws. An end letter
            // missing from cols_vals gives -1, so the loop yields nothing.
            var stIndex = cols_vals.IndexOf(start);
            var enIndex = cols_vals.IndexOf(end);
            // The range is inclusive on both ends: ("b", "e") yields b, c, d, e, and ("b", "b")
            // yields just b.
            for (var i = stIndex; i <= enIndex; i++)
                yield return cols_vals[i];
        }

        /// <summary>
        /// Генерация строк формата
        /// row_start:row_end:col
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        static string[] Columns(string start, string end, int row)
        {
            // Builds one row across a column range, e.g. Columns("b", "e", 201) gives b201, c201,
            // d201, e201. Formulas use it for row sums.
            var cells = new List<string>();
            var stIndex = cols_vals.IndexOf(start);
            var enIndex = cols_vals.IndexOf(end);
            for (var i = stIndex; i <= enIndex; i++)
                cells.Add(CellName(cols_vals[i], row));

            return cells.ToArray();
        }

        /// <summary>
        /// Генерация строк формата
        /// row:row:col_start_end_
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        static string[] Rows(int start, int end, string column)
        {
            // Builds one column across an inclusive row range, e.g. Rows(45, 48, "b") gives
            // b45..b48. If start is greater than end the result is empty.
            var cells = new List<string>();
            for (var i = start; i <= end; i++)
                cells.Add(CellName(column, i));
            return cells.ToArray();
        }

        /// <summary>
        /// Объединить два набора ячеек
        /// </summary>
        /// <param name="ar1"></param>
        /// <param name="ar2"></param>
        /// <returns></returns>
        static string[] Concat(string[] ar1, string[] ar2)
        {
            // The order is kept, with ar1 first. Callers rely on this when cells[0] must be a
            // specific cell, as in the k55..k58 and last-value formulas.
            var ret = new List<string>(ar1);
            ret.AddRange(ar2);
            return ret.ToArray();
        }

        /// <summary>
        /// Заполнение матрицы по строкам
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="stColumn"></param>
        /// <param name="enColumn"></param>
        /// <param name="row_start"></param>
        /// <param name="row_end"></param>
        /// <param name="ar"></param>
        static void FillMatrix(ExcellSheet sheet, string stColumn, string enColumn, int row_start, int row_end, params double[] ar)
        {
            // p walks ar in row-major order: for each row, every column from stColumn to enColumn,
            // so the first values fill the first row from left to right.
            var p = 0;
            //1. Заполнение матрицы
            for (var row = row_start; row <= row_end; row++)
                foreach (var col in EnumerateColumns(stColumn, enColumn))
                {
                    // Each value is stored as a constant cell, not a formula.
                    sheet.AddCellValue(CellName(col, row), ar[p]);
                    p++;
                }

            // This rejects a values array longer than the cell range. A shorter array fails
            // earlier, inside the loop, when ar[p] is read past its end.
            if (p != ar.Length)
                throw new Exception("Количество элементов в массиве больше чем количество ячеек");
        }

        /// <summary>
        /// Заполнение Ячеек в диапазоне Б40-Б60
        /// </summary>
        /// <param name="a"></param>
        static void Fill40_60(ExcellSheet a)
        { 
            //1. Заполнение матрицы

            FillMatrix(a,
                "b",
                "b",
                45,
                48,
                97.9288740014479,
                1.67802096479064,
                0.242747359255174,
                0.150357674506295);

            // b50 sums the four inputs b45..b48. With the constants above the total is 100.
            a.AddCellFormula("b50",
                Rows(45, 48, "b"),
                cells => Sum(cells));

            // d45..d48 give each input as a percent of b50, e.g. d45 = 97.9289 / 100 * 100 =
            // 97.9289.
            for (int row = 45; row <= 48; row++)
                a.AddCellFormula(CellName("d", row),
                    new string[] { CellName("b", row), "b50" },//b49 is b50 here
                    cells => (cells[0].Value() / cells[1].Value()) * 100);

            // d50 adds the four percentages back up, so it is 100 whenever b50 is not zero.
            a.AddCellFormula("d50",
                Rows(45, 48, "d"),
                cells => Sum(cells));

            // b51 is a standalone input. FillTableData's CO2 branch reads it through f201.
            a.AddCellValue("b51", 0.0527822960218621);

            // g45..g48 are fixed divisors: 1000, 640, 600 and 480.
            FillMatrix(a,
                 "g",
                 "g",
                 45,
                 48,
                 1000,
                 640,
                 600,
                 480);

            // f45..f48 are fixed multipliers of 100.
            FillMatrix(a,
                 "f",
                 "f",
                 45,
                 48,
                 100,
                 100,
                 100,
                 100);

            // i45..i48 = d * f / g. For example, i45 = 97.9289 * 100 / 1000 = 9.7929 and i46 =
            // 1.678 * 100 / 640 = 0.2622.
            for (int row = 45; row <= 48; row++)
                a.AddCellFormula(CellName("i", row),
                    new string[] { CellName("d", row), CellName("f", row), CellName("g", row) },
                    cells => (cells[0].Value() * cells[1].Value()) / cells[2].Value());

            // A 4x4 0/1 mask in b55:e58, filled in row-major order: row 55 is 0,1,1,1, row 56 is
            // 1,1,1,0, row 57 is 1,0,1,1 and row 58 is 1,1,0,1. Each row drops exactly one column.
            FillMatrix(a,
                 "b",
                 "e",
                 55,
                 58,
                 0,
                 1,
                 1,
                 1,
                 1,
                 1,
                 1,
                 0,
                 1,
                 0,
                 1,
                 1,
                 1,
                 1,
                 0,
                 1);

            // Each i55..i58 is a masked sum of g55..g58 (which copy i45..i48). i55 leaves out g55:
            // 0.2622 + 0.0405 + 0.0313 = 0.334. i56 leaves out g58: about 10.095.
            for (int row = 55; row <= 58; row++)
                a.AddCellFormula(CellName("i", row),
                    new string[] { CellName("b", row), CellName("c", row), CellName("d", row), CellName("e", row), "g55", "g56", "g57", "g58" },
                    cells =>
                    {
                        var bb = cells[0].Value();
                        var cc = cells[1].Value();
                        var dd = cells[2].Value();
                        var ee = cells[3].Value();

                        var gg55 = cells[4].Value();
                        var gg56 = cells[5].Value();
                        var gg57 = cells[6].Value();
                        var gg58 = cells[7].Value();

                        // The row's own mask values b..e pair positionally with g55, g56, g57,
                        // g58.
                        return (bb * gg55) + (cc * gg56) + (dd * gg57) + (ee * gg58);
                    });

            // Every j55..j58 holds the same value, the smallest of i55..i58. g55..g58 copy
            // i45..i48 (ten rows up) into the rows the mask formulas read.
            for (int row = 55; row <= 58; row++)
            {
                a.AddCellFormula(CellName("j", row),
                     Rows(55, 58, "i"),
                     cells =>
                     {
                         return cells.Min(p => p.Value());
                     });

                a.AddCellFormula(CellName("g", row),
                     new string[] { CellName("i", row - 10) },
                     cells =>
                     {
                         return cells[0].Value();
                     });
            }

            // cells[0] is the row's own i value and the rest are i55..i58, so the loop finds the
            // minimum over all four rows.
            for (int row = 55; row <= 58; row++)
                a.AddCellFormula(CellName("k", row),
                     Concat(new string[] { CellName("i", row) }, Rows(55, 58, "i")),
                     cells =>
                     {
                         var min = double.MaxValue;
                         foreach (var cell in cells)
                         {
                             var val = cell.Value();
                             if (val < min)
                                 min = val;
                         }

                         // The result is 0 when this row holds the minimum and 1 otherwise. With
                         // the example values k55 = 0 and k56..k58 = 1. Rows tied for the minimum
                         // all get 0.
                         if (min == cells[0].Value())
                             return 0;
                         else
                             return 1;
                     });

        }

        /// <summary>
        /// Заполнение ячеек в диапазоне Б60-Б80
        /// </summary>
        /// <param name="a"></param>
        static void Fill60_80(ExcellSheet a)
        {
            // b63..e66 copy the mask rows 55..58 multiplied by that row's k flag, so the row or
            // rows holding the minimum become all zeros.
            foreach (var column in EnumerateColumns("b", "e"))
                for (var row = 63; row <= 66; row++)
                {
                    // For each column, row 63 reads the column cell at row 55 and k55, and so on
                    // down to row 66.
                    a.AddCellFormula(CellName(column, row),
                          new string[] { CellName(column, row - 8), CellName("k", row - 8) },
                          cells =>
                          {
                              var valB055 = cells[0].Value();
                              var valK055 = cells[1].Value();
                              return valB055 * valK055;
                          });

                }

            // b68..e68 count the surviving mask entries per column. In the example, with row 63
            // zeroed, the counts are b = 3 and c, d, e = 2 each.
            foreach (var column in EnumerateColumns("b", "e"))
                a.AddCellFormula(CellName(column, 68),
                          Rows(63, 66, column.ToString()),
                          cells =>
                          {
                              return Sum(cells);
                          });

            // Each input percentage is divided by its column count, e.g. b70 = 97.9289 / 3 = 32.64
            // and c70 = 1.678 / 2 = 0.839. A zero count gives an infinite or NaN double rather
            // than an exception.
            a.AddCellFormula("b70",
                new string[] { "d45", "b68" },
                p => { return p[0].Value() / p[1].Value(); });

            a.AddCellFormula("c70",
                new string[] { "d46", "c68" },
                p => { return p[0].Value() / p[1].Value(); });

            a.AddCellFormula("d70",
                new string[] { "d47", "d68" },
                p => { return p[0].Value() / p[1].Value(); });

            a.AddCellFormula("e70",
                new string[] { "d48", "e68" },
                p => { return p[0].Value() / p[1].Value(); });


            // b74..e77 scale the masked rows 63..66 by the column factor in row 70. g74..g77 total
            // each row.
            for (var row = 74; row <= 77; row++)
            {
                a.AddCellFormula(CellName("b", row),
                    new string[] { CellName("b", row - 11), "b70" },
                    p => p[0].Value() * p[1].Value());
                a.AddCellFormula(CellName("c", row),
                   new string[] { CellName("c", row - 11), "c70" },
                   p => p[0].Value() * p[1].Value());
                a.AddCellFormula(CellName("d", row),
                   new string[] { CellName("d", row - 11), "d70" },
                   p => p[0].Value() * p[1].Value());
                a.AddCellFormula(CellName("e", row),
                   new string[] { CellName("e", row - 11), "e70" },
                   p => p[0].Value() * p[1].Value());

                // The row totals g74..g77 become the divisors in Fill80_88 and, via row - 161,
                // multipliers in Fill233_244.
                a.AddCellFormula(CellName("g", row),
                    Columns("b", "e", row),
                    cells => { return Sum(cells); });
            }

        }

        /// <summary>
        /// Заполнение ячеек в диапазоне Б80-Б87
        /// </summary>
        /// <param name="a"></param>
        static void Fill80_88(ExcellSheet a)
        {
            // b81..e84 express each cell of rows 74..77 as a percent of its row total. Each row of
            // 81..84 therefore sums to 100, or to 0 when the source row is zero.
            for (var row = 81; row <= 84; row++)
            {
                // The divisor name is built with "g" + (row - 7), for example "g74" for row 81.
                foreach (var column in EnumerateColumns("b", "e"))
                    a.AddCellFormula(CellName(column, row),
                         new string[] { CellName(column, row - 7), "g" + (row - 7) },
                         p => p[1].Value() != 0 ? p[0].Value() / p[1].Value() * 100 : 0);

                // g81..g84 hold the row sums, as a check that each row totals 100 or 0.
                a.AddCellFormula(CellName("g", row),
                        Columns("b", "e", row),
                        p => { return Sum(p); });
            }
        }

        /// <summary>
        /// Заполнение ячейками матрицы с блока ячеек [A..H]{кол. строк=9}
        /// </summary>
        /// <param name="a"></param>
        /// <param name="data"></param>
        /// <param name="startRow"></param>
        static void FillTableData
            (ExcellSheet a,
            double[] data,
            int startRow = 89,
            int copyRow = 81,
            string v1 = "c89",
            string v2 = "d89",
            bool isCo2 = false)
        {
            // Only the CO2 table takes this branch. It builds its own inputs in row 201 and two
            // derived percentages, b205 and f205, which serve as the polynomial arguments v1 and
            // v2.
            if (isCo2)
            {
                // The column steps from b to e while the source row steps from copyRow: b201..e201
                // copy b45..b48, always from column b.
                var copyRowValue = copyRow;
                foreach (var column in EnumerateColumns("b", "e"))
                {
                    a.AddCellFormula(CellName(column, startRow),
                        new[] { CellName("b", copyRowValue) },
                        cells => cells[0].Value());
                    copyRowValue++;
                }

                // f201 copies b51 but replaces an exact zero with 1E-15. This keeps later formulas
                // away from a zero argument, which would make Pow(0, 0) and the whole polynomial
                // NaN.
                a.AddCellFormula("f201",
                    new string[] { "b51" },
                    cells =>
                    {
                        var val = cells[0].Value();
                        return val != 0 ? val : 1E-15;
                    });

                // f202 mirrors f201. g201 sums b201..f201, and b202 sums only b201..e201.
                a.AddCellFormula("f202",
                    new string[] { "f201" },
                    cells => cells[0].Value());

                a.AddCellFormula("g201",
                    Columns("b", "f", 201),
                    cells =>
                    {
                        return Sum(cells);
                    });

                a.AddCellFormula("b202",
                    Columns("b", "e", 201),
                    p => Sum(p));

                // b205 and f205 split b202 + f201 into two percentages that add up to 100. With
                // the example constants, f205 = 100 * 0.05278 / 100.05278, about 0.05275.
                a.AddCellFormula("b205",
                        new string[] { "b202", "f201" },
                        cells =>
                        {
                            var val = cells[0].Value(); var val2 = cells[1].Value();
                            return 100 * val / (val2 + val);
                        });


                a.AddCellFormula("f205",
                        new string[] { "f201", "b202" },
                        cells =>
                        {
                            var val = cells[0].Value(); var val2 = cells[1].Value();
                            return 100 * val / (val + val2);
                        });
            }

            // The coefficient block starts 5 rows below startRow, or 9 rows for CO2 because rows
            // 201..205 are already in use. So O2 gets rows 94..102 and CO2 gets rows 210..218.
            var delta = isCo2 ? 9 : 5;

            var rowBegin = startRow + delta;

            // A 9x8 block in a..h. The first row is the header: a = -1, and b..h hold the
            // exponents 0..6 of v2. The next 8 rows hold in column a the exponent 0..7 of v1 and
            // in b..h the coefficients. That is 72 values in all.
            FillMatrix(a,
                 "a",
                 "h",
                 rowBegin,
                 rowBegin + 8,
                 data);

            // The evaluation rows start 11 below the block header, so each row there lines up 10
            // rows below a coefficient row: rows 105..112 for the block at 94.
            var Vrow = rowBegin + 11;

            // The polynomial is sum over i, j of c_ij * v1^i * v2^j. Each cell computes one term,
            // with the coefficient ten rows up, the v1 exponent in column a of that row, and the
            // v2 exponent in the header row rowBegin.
            for (var row = Vrow; row <= Vrow + 7; row++)
            {
                // Column a copies the v1 exponent down, only for reference. It is not part of the
                // row sum in column i.
                a.AddCellFormula(
                    CellName("a", row),
                    new string[] { CellName("a", row - 10) },
                    cells =>
                    {
                        return cells[0].Value();
                    });

                foreach (var column in EnumerateColumns("b", "h"))
                    a.AddCellFormula(
                        CellName(column, row),
                        new string[] { CellName(column, row - 10), v1, CellName("a", row - 10), v2, CellName(column, rowBegin) },
                        cells =>
                        {
                            // Any exception while a referenced cell is read turns this single term
                            // into NaN, and that NaN then spreads into the totals.
                            try
                            {
                                var a0 = cells[0].Value();
                                var b0 = cells[1].Value();
                                var c0 = cells[2].Value();
                                var d0 = cells[3].Value();
                                var e0 = cells[4].Value();

                                // If v1 is 0, the i = 0 row evaluates Pow(0, 0) = NaN, and the j =
                                // 0 column does the same when v2 is 0. NaN times a zero
                                // coefficient is still NaN, so the total becomes NaN.
                                return a0 * Pow(b0, c0) * Pow(d0, e0);

                            }
                            catch (Exception)
                            {
                                return double.NaN;
                            }
                        });

                // Column i sums the seven terms b..h of each evaluation row.
                a.AddCellFormula(CellName("i", row),
                       Columns("b", "h", row),
                       p =>
                       {
                           return Sum(p);
                       });
            }

            // The grand total goes 9 rows below the first evaluation row, e.g. i114 for O2 and
            // i230 for CO2.
            a.AddCellFormula(CellName("i", Vrow + 9),
                Rows(Vrow, Vrow + 7, "i"),
                cells => Sum(cells));

            // The result lands in column h of startRow (h89, h117, h145, h173, h201). A NaN total,
            // for example from a zero argument, is stored as 0.
            a.AddCellFormula(CellName("h", startRow),
                new string[] { CellName("i", Vrow + 9) },
                cells =>
                {
                    var value = cells[0].Value();
                    if (!double.IsNaN(value))
                        return value;

                    return 0;
                });
        }

        #region Полиномы Oxygen
        /// <summary>
        /// Чистый кислород - О2  89-114
        /// </summary>
        /// <param name="a"></param>
        static void Fill89_114(ExcellSheet a)
        {
            // Coefficient table in FillTableData's 9x8 layout, with the exponent header first and
            // each coefficient row led by its v1 exponent.
            var starData = new double[]{
                -1,0,1,2,3,4,5,6,0,
                10.24513,
                0.1498213,
                0.005136971,
                -5.685615E-05,
                2.403948E-07,
                0,
                0,
                1,
                0.08590661,
                0.009570504,
                -4.580277E-05,
                -3.140157E-07,
                0,
                0,
                0,
                2,
                0.007384396,
                -0.0002020327,
                3.114703E-07,
                0,
                0,
                0,
                0,
                3,
                -0.0001003662,
                1.251138E-06,
                0,
                0,
                0,
                0,
                0,
                4,
                4.127305E-07,
                0,
                0,
                0,
                0,
                0,
                0,
                5,
                0,
                0,
                0,
                0,
                0,
                0,
                0,
                6,
                0,
                0,
                0,
                0,
                0,
                0,
                0,
                7,
                0,
                0,
                0,
                0,
                0,
                0,
                0};

            // Arguments are v1 = c89 and v2 = d89. The block goes to rows 94..102, evaluation to
            // rows 105..112, the total to i114 and the result to h89.
            FillTableData(a, starData, 89, 81, "c89", "d89", false);

            // Row 89 copies the row-81 percentages, with c89 and d89 taken from d81 and c81, so v1
            // is the third input's share and v2 the second's.
            a.AddCellFormula("b89",
                new string[] { "b81" },
                p => p[0].Value());

            // These formulas are added after FillTableData has already referenced c89 and d89 by
            // name.
            a.AddCellFormula("c89",
                new string[] { "d81" },
                p => p[0].Value());

            a.AddCellFormula("d89",
                new string[] { "c81" },
                p => p[0].Value());

            a.AddCellFormula("e89",
               new string[] { "e81" },
               p => p[0].Value());
        }

        /// <summary>
        /// Чистый метан - С 115- 143
        /// </summary>
        /// <param name="a"></param>
        static void Fill115_143(ExcellSheet a)
        {
            // Same layout as the O2 table, with its own coefficients.
            var startData = new double[]{
                -1,0,1,2,3,4,5,6,0,
                33.53909,
                0.2068375,
                -0.003553689,
                5.001856E-05,
                -2.504256E-07,
                0,
                0,
                1,
                -0.1028224,
                0.003316137,
                3.94184E-05,
                -4.333876E-07,
                0,
                0,
                0,
                2,
                0.02398141,
                -0.0002409604,
                8.036454E-07,
                0,
                0,
                0,
                0,
                3,
                -0.0009584746,
                3.45851E-06,
                0,
                0,
                0,
                0,
                0,
                4,
                2.005288E-05,
                0,
                0,
                0,
                0,
                0,
                0,
                5,
                -2.115417E-07,
                0,
                0,
                0,
                0,
                0,
                0,
                6,
                9.05402E-10,
                0,
                0,
                0,
                0,
                0,
                0,
                7,
                0,
                0,
                0,
                0,
                0,
                0,
                0
            };

            // Block rows 122..130, evaluation rows 133..140, total i142, result h117. Arguments
            // are b117 and c117, copied from row 82.
            FillTableData(a, startData, 117, 82, "b117", "c117", false);

            // b117..e117 copy row 82 column for column, without a swap.
            a.AddCellFormula("b117",
               new string[] { "b82" },
               p => p[0].Value());

            a.AddCellFormula("c117",
                new string[] { "c82" },
                p => p[0].Value());

            a.AddCellFormula("d117",
                new string[] { "d82" },
                p => p[0].Value());

            a.AddCellFormula("e117",
                new string[] { "e82" },
                p => p[0].Value());
        }

        /// <summary>
        /// Чистый этан - С2H6 - 145 - 171
        /// </summary>
        /// <param name="a"></param>
        static void Fill145_171(ExcellSheet a)
        {
            // Same 9x8 layout: header row, then eight coefficient rows.
            var startData = new double[]{
                -1,
                0,
                1,
                2,
                3,
                4,
                5,
                6,
                0,
                10.16914,
                0.03817096,
                0.01036501,
                -0.0001615215,
                7.74084E-07,
                0,
                0,
                1,
                0.4366612,
                -0.007947864,
                0.0002371491,
                -8.782291E-07,
                0,
                0,
                0,
                2,
                -0.08726454,
                0.0003267886,
                -4.975863E-06,
                0,
                0,
                0,
                0,
                3,
                0.005939795,
                -3.308586E-07,
                0,
                0,
                0,
                0,
                0,
                4,
                -0.0001854127,
                0,
                0,
                0,
                0,
                0,
                0,
                5,
                2.956598E-06,
                0,
                0,
                0,
                0,
                0,
                0,
                6,
                -2.337074E-08,
                0,
                0,
                0,
                0,
                0,
                0,
                7,
                7.322348E-11,
                0,
                0,
                0,
                0,
                0,
                0};

            // Block rows 150..158, evaluation rows 161..168, total i170, result h145. Arguments
            // are b145 and d145, copied from row 83.
            FillTableData(a, startData, 145, 83, "b145", "d145", false);

            a.AddCellFormula("b145",
                  new string[] { "b83" },
                  p => p[0].Value());

            a.AddCellFormula("c145",
                new string[] { "c83" },
                p => p[0].Value());

            a.AddCellFormula("d145",
                new string[] { "d83" },
                p => p[0].Value());

            a.AddCellFormula("e145",
                new string[] { "e83" },
                p => p[0].Value());
        }

        /// <summary>
        /// С3H8 - 173-199
        /// </summary>
        /// <param name="a"></param>
        static void Fill173_199(ExcellSheet a)
        {
            // Same 9x8 layout, with the table FillTableData evaluates for the row-84 shares.
            var startData = new double[]{
                -1,
                0,
                1,
                2,
                3,
                4,
                5,
                6,
                0,
                10.77761,
                -0.1405007,
                0.01615437,
                -0.000175467,
                6.075213E-07,
                0,
                0,
                1,
                0.164749,
                -0.007044869,
                0.0003384803,
                -1.971021E-06,
                0,
                0,
                0,
                2,
                -0.0519873,
                0.0001479482,
                -4.041667E-06,
                0,
                0,
                0,
                0,
                3,
                0.003991315,
                2.756444E-06,
                0,
                0,
                0,
                0,
                0,
                4,
                -0.0001277487,
                0,
                0,
                0,
                0,
                0,
                0,
                5,
                2.015703E-06,
                0,
                0,
                0,
                0,
                0,
                0,
                6,
                -1.558017E-08,
                0,
                0,
                0,
                0,
                0,
                0,
                7,
                4.797693E-11,
                0,
                0,
                0,
                0,
                0,
                0};

            // Block rows 178..186, evaluation rows 189..196, total i198, result h173. Arguments
            // are b173 and c173, copied from row 84.
            FillTableData(a, startData, 173, 84, "b173", "c173", false);

            a.AddCellFormula("b173",
                 new string[] { "b84" },
                 p => p[0].Value());

            a.AddCellFormula("c173",
                new string[] { "c84" },
                p => p[0].Value());

            a.AddCellFormula("d173",
                new string[] { "d84" },
                p => p[0].Value());

            a.AddCellFormula("e173",
                new string[] { "e84" },
                p => p[0].Value());
        }
        #endregion

        /// <summary>
        /// Углекислый газ-CO2 201-231
        /// </summary>
        /// <param name="a"></param>
        static void Fill201_231(ExcellSheet a)
        {
            // Same 9x8 layout. Here the first coefficient row uses all seven v2 exponents.
            var startData = new double[]
            {
                -1,
                0,
                1,
                2,
                3,
                4,
                5,
                6,
                0,
                299.1743,
                -0.3115636,
                0.01123041,
                -0.002146855,
                6.699364E-05,
                -8.369387E-07,
                3.928073E-09,
                1,
                -15.11958,
                0.04548069,
                0.0006555709,
                -7.933902E-06,
                0,
                0,
                0,
                2,
                0.7635948,
                -0.0007856294,
                -1.381699E-06,
                0,
                0,
                0,
                0,
                3,
                -0.02376263,
                3.860668E-06,
                0,
                0,
                0,
                0,
                0,
                4,
                0.0004355494,
                0,
                0,
                0,
                0,
                0,
                0,
                5,
                -4.607726E-06,
                0,
                0,
                0,
                0,
                0,
                0,
                6,
                2.61057E-08,
                0,
                0,
                0,
                0,
                0,
                0,
                7,
                -6.143914E-11,
                0,
                0,
                0,
                0,
                0,
                0
            };

            // With isCo2 set, FillTableData builds rows 201..205 from b45..b48 and b51, puts the
            // block at rows 210..218 and evaluation at rows 221..228, sums into i230 and stores
            // the result in h201.
            FillTableData(a, startData, 201, 45, "b205", "f205", true);
        }
        /// <summary>
        /// Нормированный сигнал
        /// </summary>
        /// <param name="a"></param>
        static void Fill233_244(ExcellSheet a)
        {
            // Rows 235..238 copy the masks b55:e58 and the flags k55..k58. j multiplies the flag
            // by g74..g77 / 100. l weights j by the polynomial results that g235..g238 take from
            // h89, h117, h145, h173. c242 then adds l239 to the CO2 total i230 and subtracts 100.
            for (int row = 235; row <= 238; row++)
            {
                foreach (var column in EnumerateColumns("b", "e"))
                {
                    a.AddCellFormula(CellName(column, row),
                        new string[] { CellName(column, row - 180) },
                        cells => cells[0].Value());
                }

                // f235..f238 copy the k flags, so a row with the minimum contributes 0 to j and l.
                a.AddCellFormula(CellName("f", row),
                    new string[] { CellName("k", row - 180) },
                    cells => cells[0].Value());

                // row - 161 maps rows 235..238 to g74..g77, the row totals from Fill60_80.
                a.AddCellFormula(CellName("j", row),
                    new string[] { CellName("f", row), CellName("g", row - 161) },
                    cells => cells[0].Value() * cells[1].Value() / 100);

                // g here is the per-row polynomial result filled in at the end of this method.
                a.AddCellFormula(CellName("l", row),
                    new string[] { CellName("j", row), CellName("g", row) },
                    cells => cells[0].Value() * cells[1].Value());
            }

            // l239 is the weighted total of the four rows.
            a.AddCellFormula("l239",
                Rows(235, 238, "l"),
                cells => Sum(cells));

            // Both ranges go into one list, and each cell is sorted into its sum by the first
            // letter of its name. The result is sum(g235..g238) / sum(f235..f238), which is
            // infinite or NaN when every flag is 0.
            a.AddCellFormula("i239",
                Concat(Rows(235, 238, "g"), Rows(235, 238, "f")),
                cells =>
                {
                    var gSum = 0.0;
                    var fSum = 0.0;
                    foreach (var cell in cells)
                    {
                        if (cell.Name[0] == 'g')
                            gSum += cell.Value();
                        else
                            fSum += cell.Value();
                    }

                    return gSum / fSum;
                });

            //sigma
            a.AddCellFormula("c242",
                new string[] { "l239", "i230" },
                cells => cells[0].Value() + cells[1].Value() - 100);

            // g235..g238 pull the four polynomial results from FillTableData's h cells, one per
            // table.
            a.AddCellFormula("g235",
                new string[] { "h89" },
                cells => cells[0].Value());
            a.AddCellFormula("g236",
                new string[] { "h117" },
                cells => cells[0].Value());
            a.AddCellFormula("g237",
                new string[] { "h145" },
                cells => cells[0].Value());
            a.AddCellFormula("g238",
                new string[] { "h173" },
                cells => cells[0].Value());
        }

        /// <summary>
        /// Объемный расчет
        /// </summary>
        /// <param name="a"></param>
        static void Fill246_279(ExcellSheet a)
        {
            // c252 combines the volume total i278 with the CO2 result h201, minus 100.
            a.AddCellFormula("c252",
                 new string[] { "i278", "h201" },
                 cells => cells[0].Value() + cells[1].Value() - 100);

            // b256..e256 repeat the input percentages d45..d48. ReplaceLastValueFormula later
            // subtracts from these.
            a.AddCellFormula("b256",
                new string[] { "d45" },
                cells => cells[0].Value());

            a.AddCellFormula("c256",
                new string[] { "d46" },
                cells => cells[0].Value());

            a.AddCellFormula("d256",
                new string[] { "d47" },
                cells => cells[0].Value());

            a.AddCellFormula("e256",
                new string[] { "d48" },
                cells => cells[0].Value());

            // b257..e257 repeat the per-column factors b70..e70.
            foreach (var column in EnumerateColumns("b", "e"))
                a.AddCellFormula(CellName(column, 257),
                    new[] { CellName(column, 70) },
                    cells => cells[0].Value());

            // Row 259 holds a fixed 0.0001 per column, and row 260 subtracts it from row 256.
            FillMatrix(a, "b", "e", 259, 259,
                 0.0001, 0.0001, 0.0001, 0.0001);

            foreach (var column in EnumerateColumns("b", "e"))
                a.AddCellFormula(CellName(column, 260),
                    new[] { CellName(column, 256), CellName(column, 259) },
                    cells => cells[0].Value() - cells[1].Value());

            // b265..e268 copy the masks b55:e58 (row - 210), and f265..f268 copy the flags
            // k55..k58.
            foreach (var column in EnumerateColumns("b", "e"))
                for (var row = 265; row <= 268; row++)
                    a.AddCellFormula(CellName(column, row),
                        new[] { CellName(column, row - 210) },
                        cells => cells[0].Value());
            for (var row = 265; row <= 268; row++)
                a.AddCellFormula(CellName("f", row),
                    new[] { CellName("k", row - 210) },
                    cells => cells[0].Value());

            foreach (var column in EnumerateColumns("b", "e"))
                a.AddCellFormula(CellName(column, 272),
                    new[] { CellName(column, 257), CellName(column, 265), "f265" },
                    cells => cells[0].Value() * cells[1].Value() * cells[2].Value());

            // b272..e275 are factor (row 257) * mask (row - 7) * flag (row - 7). A row whose flag
            // is 0 becomes all zeros, which ChangeCells detects as the zero row.
            for (var row = 272; row <= 275; row++)
                foreach (var column in EnumerateColumns("b", "e"))
                    a.AddCellFormula(CellName(column, row),
                        new[] { CellName(column, 257), CellName(column, row - 7), CellName("f", row - 7) },
                        cells => cells[0].Value() * cells[1].Value() * cells[2].Value());

            // f272..f275 sum each row, h turns that sum into a fraction, and i weights it by the
            // correction in g.
            for (var row = 272; row <= 275; row++)
            {
                a.AddCellFormula(CellName("f", row),
                    Columns("b", "e", row),
                    cells => Sum(cells));

                a.AddCellFormula(CellName("h", row),
                    new[] { CellName("f", row) },
                    cells => cells[0].Value() / 100.0);

                a.AddCellFormula(CellName("i", row),
                    new[] { CellName("g", row), CellName("h", row) },
                    cells => cells[0].Value() * cells[1].Value());
            }
            // g272..g275 take the correction results that FillTemplate stores in g281, g310, g338,
            // g366.
            a.AddCellFormula("g272",
                new[] { "g281" },
                cells => cells[0].Value());

            a.AddCellFormula("g273",
                new[] { "g310" },
                cells => cells[0].Value());

            a.AddCellFormula("g274",
                new[] { "g338" },
                cells => cells[0].Value());

            a.AddCellFormula("g275",
                new[] { "g366" },
                cells => cells[0].Value());

            // Row 277 holds the column totals of rows 272..275 for b..f.
            foreach (var column in EnumerateColumns("b", "f"))
                a.AddCellFormula(CellName(column, 277),
                    Rows(272, 275, column.ToString()),
                    cells => Sum(cells));

            // i278 is the weighted total that c252 uses.
            a.AddCellFormula("i278",
                Rows(272, 275, "i"),
                cells => Sum(cells));

            // k272 is the spread, max - min, of g273..g275. ReplaceK272Formula rebuilds it later
            // to leave out the detected zero row instead.
            a.AddCellFormula("k272",
              new string[] { "g273", "g274", "g275" },
              cells =>
              {
                  // The spread starts from the extreme double values, so the first cell read sets
                  // both min and max.
                  var min = double.MaxValue;
                  var max = double.MinValue;

                  foreach (var cell in cells)
                  {
                      var val = cell.Value();
                      if (val < min) min = val;
                      if (val > max) max = val;
                  }

                  return max - min;

              });
        }

        /// <summary>
        /// Вычисляет сумму ячеек
        /// </summary>
        /// <param name="cells"></param>
        /// <returns></returns>
        static double Sum(Cell[] cells)
        {
            // An empty array gives 0, and any NaN cell makes the sum NaN.
            double ret = 0;
            foreach (var cell in cells)
                ret += cell.Value();

            return ret;
        }

        #region концентратомер

        /// <summary>
        /// Заполнение таблицы поправки
        /// </summary>
        /// <param name="a"></param>
        static void FillTemplate(ExcellSheet a, int startRow = 281, int copyRow = 272, int copyMatrix = 94, string v1 = "c281", string v2 = "d281")
        {
            // Only the O2 call passes "c281". That call gets the same c/d swap as row 89 in
            // Fill89_114.
            var isFirst = v1 == "c281";

            #region формулы  концентраций

            // Row startRow holds the percentage of each b..e cell within f of copyRow, e.g. b310 =
            // b273 / f273 * 100. A row summing to 0 divides by zero.
            foreach (var column in EnumerateColumns("b", "e"))
                if (!isFirst || (column != 'c' && column != 'd'))
                    a.AddCellFormula(CellName(column, startRow),
                         new string[] { CellName(column, copyRow), CellName("f", copyRow) },
                         p => p[0].Value() / p[1].Value() * 100);

            // For O2, c281 and d281 read d272 and c272, matching how c89 and d89 were built from
            // d81 and c81.
            if (isFirst)
            {
                a.AddCellFormula("c281",
                        new string[] { "d272", "f272" },
                        p => p[0].Value() / p[1].Value() * 100);

                a.AddCellFormula("d281",
                    new string[] { "c272", "f272" },
                    p => p[0].Value() / p[1].Value() * 100);


            }

            #endregion


            #region Копирование блока калибровочных смесей
            // The coefficient block is placed 6 rows below startRow, and st is the offset back to
            // the block FillTableData made. For O2, startTable is 287 and st is 193, so rows
            // 287..295 copy rows 94..102.
            var startTable = startRow + 6;

            // Methane copies rows 122..130 to 316..324, ethane 150..158 to 344..352, and propane
            // 178..186 to 372..380. copyMatrix is always FillTableData's startRow + 5.
            var st = startTable - copyMatrix;
            for (var row = startTable; row <= startTable + 8; row++)
                foreach (var column in EnumerateColumns("a", "h"))
                    a.AddCellFormula(CellName(column, row),
                        new[] { CellName(column, row - st) },
                        cells => cells[0].Value());


            #endregion

            // As in FillTableData, evaluation rows start 11 below the block header, e.g. 298..305
            // for O2.
            var Vrow = startTable + 11;

            #region вычисление
            // Each cell is coefficient * v1^i * v2^j, with v1 and v2 now taken from the
            // percentages in row startRow. A zero argument again turns the total to NaN through
            // Pow(0, 0).
            for (var row = Vrow; row <= Vrow + 7; row++)
            {
                a.AddCellFormula(
                    CellName("a", row),
                    new string[] { CellName("a", row - 10) },
                    cells =>
                    {
                        return cells[0].Value();
                    });

                // cells[2] is the v1 exponent in column a and cells[4] is the v2 exponent in the
                // header row startTable.
                foreach (var column in EnumerateColumns("b", "h"))
                    a.AddCellFormula(
                        CellName(column, row),
                        new string[] { CellName(column, row - 10), v1, CellName("a", row - 10), v2, CellName(column, startTable) },
                        cells =>
                        {
                            try
                            {
                                var a0 = cells[0].Value();
                                var b0 = cells[1].Value();
                                var c0 = cells[2].Value();
                                var d0 = cells[3].Value();
                                var e0 = cells[4].Value();

                                // A zero coefficient still yields NaN when either Pow call returns
                                // NaN.
                                return a0 * Pow(b0, c0) * Pow(d0, e0);
                            }
                            catch (Exception)
                            {
                                return double.NaN;
                            }
                        });

                // Column i sums terms b..h of each evaluation row.
                a.AddCellFormula(CellName("i", row),
                    Columns("b", "h", row),
                    p =>
                    {
                        return Sum(p);
                    });
            }
            #endregion


            #region формула поправки
            // The total sits at Vrow + 9, e.g. i307 for O2, and the NaN-to-0 result is stored in
            // column g of startRow.
            a.AddCellFormula(CellName("i", Vrow + 9),
                Rows(Vrow, Vrow + 7, "i"),
                cells => Sum(cells));


            // Fill246_279 reads these g cells back into g272..g275, which closes the loop between
            // the volume block and the correction tables.
            a.AddCellFormula(CellName("g", startRow),
               new string[] { CellName("i", Vrow + 9) },
               cells =>
               {
                   var value = cells[0].Value();
                   if (!double.IsNaN(value))
                       return value;

                   return 0;
               });
            #endregion
        }


        /// <summary>
        /// формулы кислорода
        /// 281-308
        /// </summary>
        /// <param name="a"></param>
        static void Fill280_308(ExcellSheet a)
        {
            // Uses row 272 and the block at 94. Arguments are c281 and d281, which are swapped
            // relative to row 272.
            FillTemplate(a, 281, 272, 94, "c281", "d281");
        }

        /// <summary>
        /// формулы метана
        /// 310 - 336
        /// </summary>
        /// <param name="a"></param>
        static void Fill310_336(ExcellSheet a)
        {
            // Uses row 273 and the block at 122, with arguments b310 and c310.
            FillTemplate(a, 310, 273, 122, "b310", "c310");
        }

        /// <summary>
        /// формулы этана
        /// 338 - 364
        /// </summary>
        /// <param name="a"></param>
        static void Fill338_364(ExcellSheet a)
        {
            // Uses row 274 and the block at 150, with arguments b338 and d338.
            FillTemplate(a, 338, 274, 150, "b338", "d338");
        }

        /// <summary>
        /// формулы пропана
        /// 366 - 392
        /// </summary>
        /// <param name="a"></param>
        static void Fill366_392(ExcellSheet a)
        {
            // Uses row 275 and the block at 178, with arguments b366 and c366.
            FillTemplate(a, 366, 275, 178, "b366", "c366");
        }
        #endregion

        /// <summary>
        /// заполнение
        /// </summary>
        /// <param name="a"></param>
        static public void Init(ExcellSheet a)
        {
            // Many formulas name cells that a later step adds, such as g272..g275 reading
            // g281..g366. Every step only registers cells, and all fourteen fill steps run before
            // FinishFill.
            Fill40_60(a);
            Fill60_80(a);
            Fill80_88(a);
            Fill89_114(a);
            Fill115_143(a);
            Fill145_171(a);
            Fill173_199(a);
            Fill201_231(a);
            Fill233_244(a);
            Fill246_279(a);

            // These four calls produce the correction cells that the volume block in Fill246_279
            // already refers to.
            Fill280_308(a);
            Fill310_336(a);
            Fill338_364(a);
            Fill366_392(a);

            // FinishFill is called only after every fill step has added its cells.
            a.FinishFill();
        }

        /// <summary>
        /// Замена состоявляющих по таплице 
        /// до-концентратомера значениями ячеек
        /// и добавление нулевого значения
        /// для состовляющей компонента (непопадающего в диапазон определения)
        /// </summary>
        /// <param name="a"></param>
        /// <param name="changedCells"></param>
        static void ReplaceWithCellValue(ExcellSheet a, ChangedCells changedCells)
        {
            // Each name in changedCells goes to the sheet's own ReplaceWithCellValue, one at a
            // time and in array order.
            foreach (var cell in changedCells.Names)
                a.ReplaceWithCellValue(cell);
        }

        /// <summary>
        /// NaN поочередно в ячейках
        /// 
        /// g272,g273,g274,g275
        /// 
        /// тогда как убывающий порядок
        /// зануляет должен быть
        ///  
        ///  g272,g273,  g274,  g275 
        ///  
        ///  
        ///  Для неопределенности достижения максимума значений
        ///  из множества
        ///  g272,g273,g274,g275
        ///  максимум значений от ячеек
        ///  g272,g273,g274,g275
        ///  заменяется на
        ///  максимум значений от ячеек
        ///  g272,g273,g275 - если g274=0.0 и у всех неуличтельных
        ///  g272',g273',g274',g275', значения ячеек g В ДАННОМ СЛУЧАЕ = 0.0
        ///  
        /// вычисление такого максимаума реализуется 
        /// по формуле
        ///  vmax = max(g272,g273,g274,,g275)
        ///  vmin = min(g272,g273,g274,,g275)
        ///  vMinMax = vmax-vmin
        /// </summary>
        /// <param name="_"></param>
        /// <param name="zeroRow">номер строки, определенной как нулевая</param>
        static public void ReplaceK272Formula(ExcellSheet _, int zeroRow)
        {
            // Collects g272..g275 except the given row, so the new k272 formula uses three cells
            // when zeroRow is in 272..275.
            var cells = new List<string>();
            //сбор  g272,g273,g274,g275==
            for (var row = 272; row <= 275; row++)
            {
                // A zeroRow outside 272..275 leaves out nothing, and all four cells are used.
                if (row == zeroRow) continue;
                cells.Add(CellName("g", row));
            }

            //создание формулы
            var cf = new CellFormula("k272",
                 (Cell[] _cells) =>
                 {
                     // max - min over the remaining cells gives the same spread as the original
                     // k272, except that the excluded row can no longer set the minimum.
                     var min = double.MaxValue;
                     var max = double.MinValue;

                     foreach (var cell in _cells)
                     {
                         var val = cell.Value();
                         if (val < min) min = val;
                         if (val > max) max = val;
                     }

                     // The new formula is bound to concrete cells through _.Cell and replaces the
                     // existing k272 in the sheet.
                     return max - min;
                 });

            //свзязывание
            cf.ReferencedCells = cells.Select(p => _.Cell(p)).ToArray();

            //замена формулы в матрице
            _.ReplaceCell(cf);
        }

        /// <summary>
        /// 
        /// определение формулы последнего элемента
        /// доконцентратомера
        /// для
        /// O2 - после N2
        /// H2 - после H2O
        /// CH4 - после Co2
        /// С2Н6 - после C3Н8
        /// С3H8 - определяется при л/о
        /// поиском элемента частному определению компонентов пары 
        /// при условии что прочие значения ячеек
        /// ненулевые.
        /// 
        /// Когда л/о то последие компоненты пар:
        ///     b256-Кислород
        ///     c256-Водород
        ///     d256-Метан
        ///     f256-Этан
        /// </summary>
        /// <param name="_"></param>
        /// <param name="dic"></param>
        static public void ReplaceLastValueFormula(ExcellSheet _, Dictionary<char, List<string>> dic)
        {
            // Each key is a column letter, and each list holds that column's cells in rows
            // 272..275 whose value was positive, in row order.
            foreach (var keyVal in dic)
            {
                var source = keyVal.Value;
                var cells = new List<string>();
                // All cells except the last are subtracted from the column total. A list with one
                // cell leaves this empty, so the last cell simply copies row 256.
                for (var i = 0; i < source.Count - 1; i++)
                    cells.Add(source[i]);
                // A column with no positive cell among rows 272-275 has no last cell to recompute.
                if (source.Count == 0)
                    continue;
                // The last positive cell of the column is rebuilt as row 256 minus the earlier
                // positive cells. For example, with c273 and c275 positive, c275 becomes c256 -
                // c273.
                var cf = new CellFormula(source.Last(),
                    (Cell[] _cells) =>
                     {
                         // _cells[0] is the row-256 cell, because Concat keeps it first.
                         var val = _cells[0].Value();
                         for (var i = 1; i < _cells.Length; i++)
                             val = val - _cells[i].Value();
                         return val;
                     });

                // The references are resolved by name from the sheet and attached to the formula
                // before it replaces the old cell.
                cf.ReferencedCells = Concat(new[] { CellName(keyVal.Key, 256) }, cells.ToArray())
                    .Select(p => _.Cell(p)).ToArray();

                // The old formula for this cell is replaced, so later reads of this column's last
                // positive cell use the difference.
                _.ReplaceCell(cf);
            }
        }

        #region измененные Яейки

        /// <summary>
        /// Формирование измененных ячеек
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        static public ChangedCells ChangeCells(ExcellSheet a)
        {
            // Scans b..e over rows 272..275 and groups the positive cells by column. Each column
            // gets a list, even an empty one, because the entry is created before the value test.
            var dic = new Dictionary<char, List<string>>();
            // If no row turns out all-zero, zerorRow keeps this starting value, so g272 is the
            // cell left out of k272. If several rows are all zero, the last one found wins.
            var zerorRow = 272;
            for (var row = 272; row <= 275; row++)
            {
                var isZeroRow = true;
                foreach (var column in EnumerateColumns("b", "e"))
                {
                    var cells1 = dic;

                    List<string> cells;

                    // TryGetValue returns the list already created for this column, so the rows
                    // append to it in order from 272 to 275.
                    if (!cells1.TryGetValue(column, out cells))
                        cells = dic[column] = new List<string>();

                    var cell = CellName(column, row);

                    // Reads the computed value, which requires Init to have filled the sheet.
                    // Zero, negative and NaN values all fail this test.
                    if (a.Cell(cell).Value() > 0)
                    {
                        cells.Add(cell);
                        isZeroRow = false;
                    }

                }
                // A row with no positive cell in b..e is the row that the k flag zeroed. In the
                // example mask that is row 272, because k55 = 0.
                if (isZeroRow) zerorRow = row;
            }

            // All positive cells except the last in each column are kept. With the example mask,
            // b273, b274, c273, d273 and e274 are collected, while b275, c275, d274 and e275 are
            // left for ReplaceLastValueFormula.
            var changedCells = new ChangedCells();
            var ret = new List<string>();
            foreach (var keyVal in dic)
                for (var i = 0; i < keyVal.Value.Count - 1; i++)
                    ret.Add(keyVal.Value[i]);

            // These names go to the sheet's ReplaceWithCellValue before any formula is rewritten,
            // so the subtraction formulas read those cells as replaced.
            changedCells.Names = ret.ToArray();

            // The order is replace the earlier cells, then rebuild each column's last cell, then
            // rebuild k272 without the zero row.
            ReplaceWithCellValue(a, changedCells);
            ReplaceLastValueFormula(a, dic);
            ReplaceK272Formula(a, zerorRow);

            // The caller gets the names that were replaced, but not the last cells or k272.
            return changedCells;
        }


        #endregion
    }
}
