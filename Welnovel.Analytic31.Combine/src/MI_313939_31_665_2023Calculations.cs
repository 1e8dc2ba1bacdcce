/*
 * Holds reference tables of measurement norms as public static dictionaries, all filled once by
 * the static constructor before the class is first used. Each dictionary maps a component name to
 * a list of two inner lists. The first inner list is the lower and upper bound of the
 * mass-fraction range, and the second holds that table's values for the component, with a count
 * that differs from table to table. Callers look a component up by its exact key with the default
 * case-sensitive string comparison. Table45 and Table60 repeat single columns of Table2 and of
 * Tables 5 and 8, so a value changed in one table has to be changed in the other as well.
 */
using System.Collections.Generic;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class MI_313939_31_665_2023
    {
        /// <summary>
        /// Таблица 1. Нормативы показателей точности измерений массовой доли компонентов (j=1,2,...,m).
        /// </summary>
        public static Dictionary<string, List<List<double>>> Table1;

        /// <summary>
        /// Таблица 2. Нормативы показателей воспроизводимости измерений массовой доли компонентов (j=1,2,...,m).
        /// </summary>
        public static Dictionary<string, List<List<double>>> Table2;

        /// <summary>
        /// Таблица 5. Нормативы показателей воспроизводимости и точности измерений массовой доли компонентов.
        /// </summary>
        public static Dictionary<string, List<List<double>>> Table5;

        /// <summary>
        /// Таблица 8. Нормативы показателей воспроизводимости и точности измерений массовой доли соединений серы при массовой доле (концентрации) в диапазоне от 0.0001 до 0.007 %.
        /// </summary>
        public static Dictionary<string, List<List<double>>> Table8;

        /// <summary>
        /// Таблица 45.
        /// </summary>
        public static Dictionary<string, List<List<double>>> Table45;

        /// <summary>
        /// Таблица 60.
        /// </summary>
        public static Dictionary<string, List<List<double>>> Table60;

        /// <summary>
        /// The runtime runs this once, before the first access to any static member of the class.
        /// Each table is built with a collection initializer, which calls Add for every row. A
        /// duplicated key therefore throws ArgumentException, the constructor fails, and every
        /// later use of the class throws TypeInitializationException. The fields stay public and
        /// assignable, so code elsewhere can replace or change these tables after this point.
        /// </summary>
        static MI_313939_31_665_2023()
        {
            // Lists 19 components, each with its range as the first inner list. The second inner
            // list is empty in every row, so this table supplies only ranges. Reading an element
            // from row[1] here throws ArgumentOutOfRangeException instead of returning a number.
            Table1 = new Dictionary<string, List<List<double>>>
            {
                { "Метан", new List<List<double>> { new List<double> { 55, 90 }, new List<double>() } },
                { "Этан", new List<List<double>> { new List<double> { 3, 12 }, new List<double>() } },
                { "Пропан", new List<List<double>> { new List<double> { 3, 25 }, new List<double>() } },
                { "Изобутан", new List<List<double>> { new List<double> { 0.5, 5 }, new List<double>() } },
                { "н-Бутан", new List<List<double>> { new List<double> { 0.5, 10 }, new List<double>() } },
                { "Изопентан", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double>() } },
                { "н-Пентан", new List<List<double>> { new List<double> { 0.05, 3 }, new List<double>() } },
                { "Гексаны", new List<List<double>> { new List<double> { 0.02, 2 }, new List<double>() } },
                { "Неопентан", new List<List<double>> { new List<double> { 0.0005, 0.02 }, new List<double>() } },
                { "Гептаны", new List<List<double>> { new List<double> { 0.02, 1 }, new List<double>() } },
                { "Октаны", new List<List<double>> { new List<double> { 0.01, 0.2 }, new List<double>() } },
                { "Диоксид углерода", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double>() } },
                { "Гелий", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double>() } },
                { "Водород", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double>() } },
                { "Кислород", new List<List<double>> { new List<double> { 0.01, 2 }, new List<double>() } },
                { "Азот", new List<List<double>> { new List<double> { 0.1, 5 }, new List<double>() } },
                { "Сероводород", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double>() } },
                { "Метилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double>() } },
                { "Этилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double>() } }
            };

            // Uses the same 19 keys and the same ranges as Table1, and each row carries three
            // values. In most rows the second value is twice the first, as with Метан at 0.4 and
            // 0.8. Октаны (8, 15) and Гелий (9, 15) do not follow that pattern. The third value of
            // every row is repeated as the single value of Table45.
            Table2 = new Dictionary<string, List<List<double>>>
            {
                { "Метан", new List<List<double>> { new List<double> { 55, 90 }, new List<double> { 0.4, 0.8, 3 } } },
                { "Этан", new List<List<double>> { new List<double> { 3, 12 }, new List<double> { 0.8, 1.6, 4.5 } } },
                { "Пропан", new List<List<double>> { new List<double> { 3, 25 }, new List<double> { 0.9, 1.8, 5 } } },
                { "Изобутан", new List<List<double>> { new List<double> { 0.5, 5 }, new List<double> { 1.1, 2.2, 6 } } },
                { "н-Бутан", new List<List<double>> { new List<double> { 0.5, 10 }, new List<double> { 0.75, 1.5, 4 } } },
                { "Изопентан", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 2.5, 5, 11 } } },
                { "н-Пентан", new List<List<double>> { new List<double> { 0.05, 3 }, new List<double> { 2, 4, 10 } } },
                { "Гексаны", new List<List<double>> { new List<double> { 0.02, 2 }, new List<double> { 2, 4, 9 } } },
                { "Неопентан", new List<List<double>> { new List<double> { 0.0005, 0.02 }, new List<double> { 5, 10, 25 } } },
                { "Гептаны", new List<List<double>> { new List<double> { 0.02, 1 }, new List<double> { 4, 8, 25 } } },
                { "Октаны", new List<List<double>> { new List<double> { 0.01, 0.2 }, new List<double> { 8, 15, 30 } } },
                { "Диоксид углерода", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 4, 8, 18 } } },
                { "Гелий", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 9, 15, 30 } } },
                { "Водород", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 7, 14, 28 } } },
                { "Кислород", new List<List<double>> { new List<double> { 0.01, 2 }, new List<double> { 5, 10, 20 } } },
                { "Азот", new List<List<double>> { new List<double> { 0.1, 5 }, new List<double> { 6, 12, 23 } } },
                { "Сероводород", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 3, 6, 21 } } },
                { "Метилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 6, 12, 25 } } },
                { "Этилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 6, 12, 25 } } }
            };

            // Holds 16 components, with no sulfur compounds; those are in Table8. The heavier
            // hydrocarbons are keyed "н-Гексан", "н-Гептан" and "н-Октан" instead of the
            // "Гексаны", "Гептаны" and "Октаны" used in Tables 1, 2 and 45. A name that works for
            // those tables therefore finds nothing here, and the indexer throws
            // KeyNotFoundException. Each row has two values, and the first of them is repeated in
            // Table60. For example, Метан {1.2, 2.5} appears there as 1.2.
            Table5 = new Dictionary<string, List<List<double>>>
            {
                { "Метан", new List<List<double>> { new List<double> { 55, 90 }, new List<double> { 1.2, 2.5 } } },
                { "Этан", new List<List<double>> { new List<double> { 3, 12 }, new List<double> { 2.5, 4.5 } } },
                { "Пропан", new List<List<double>> { new List<double> { 3, 25 }, new List<double> { 2.5, 5 } } },
                { "Изобутан", new List<List<double>> { new List<double> { 0.5, 5 }, new List<double> { 3.5, 6.5 } } },
                { "н-Бутан", new List<List<double>> { new List<double> { 0.5, 10 }, new List<double> { 2.5, 4.5 } } },
                { "Изопентан", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 7, 14 } } },
                { "н-Пентан", new List<List<double>> { new List<double> { 0.05, 3 }, new List<double> { 6, 11.5 } } },
                { "н-Гексан", new List<List<double>> { new List<double> { 0.02, 2 }, new List<double> { 6, 11.5 } } },
                { "Неопентан", new List<List<double>> { new List<double> { 0.0005, 0.2 }, new List<double> { 14, 28 } } },
                { "н-Гептан", new List<List<double>> { new List<double> { 0.02, 3 }, new List<double> { 11.5, 22.5 } } },
                { "н-Октан", new List<List<double>> { new List<double> { 0.01, 0.2 }, new List<double> { 22.5, 42 } } },
                { "Диоксид углерода", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 11.5, 22.5 } } },
                { "Гелий", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 25, 42 } } },
                { "Водород", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 19.5, 39 } } },
                { "Кислород", new List<List<double>> { new List<double> { 0.01, 2 }, new List<double> { 14, 28 } } },
                { "Азот", new List<List<double>> { new List<double> { 0.1, 5 }, new List<double> { 17, 33.5 } } }
            };

            // Covers only the three sulfur compounds, all with the same range of 0.0001 to 0.007
            // named in the summary. Each row has two values. The first value of each row is
            // repeated in Table60, so Сероводород {10, 17} gives 10 there.
            Table8 = new Dictionary<string, List<List<double>>>
            {
                { "Сероводород", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 10, 17 } } },
                { "Метилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 20, 33.5 } } },
                { "Этилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 20, 33.5 } } }
            };

            // Has the same 19 keys and ranges as Table2, and each row carries one value, equal to
            // the third value of that component's Table2 row. For example, Этан is {0.8, 1.6, 4.5}
            // in Table2 and 4.5 here, and Неопентан is {5, 10, 25} in Table2 and 25 here. A caller
            // reads the norm as row[1][0].
            Table45 = new Dictionary<string, List<List<double>>>
            {
                { "Метан", new List<List<double>> { new List<double> { 55, 90 }, new List<double> { 3 } } },
                { "Этан", new List<List<double>> { new List<double> { 3, 12 }, new List<double> { 4.5 } } },
                { "Пропан", new List<List<double>> { new List<double> { 3, 25 }, new List<double> { 5 } } },
                { "Изобутан", new List<List<double>> { new List<double> { 0.5, 5 }, new List<double> { 6 } } },
                { "н-Бутан", new List<List<double>> { new List<double> { 0.5, 10 }, new List<double> { 4 } } },
                { "Изопентан", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 11 } } },
                { "н-Пентан", new List<List<double>> { new List<double> { 0.05, 3 }, new List<double> { 10 } } },
                { "Гексаны", new List<List<double>> { new List<double> { 0.02, 2 }, new List<double> { 9 } } },
                { "Неопентан", new List<List<double>> { new List<double> { 0.0005, 0.02 }, new List<double> { 25 } } },
                { "Гептаны", new List<List<double>> { new List<double> { 0.02, 1 }, new List<double> { 25 } } },
                { "Октаны", new List<List<double>> { new List<double> { 0.01, 0.2 }, new List<double> { 30 } } },
                { "Диоксид углерода", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 18 } } },
                { "Гелий", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 30 } } },
                { "Водород", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 28 } } },
                { "Кислород", new List<List<double>> { new List<double> { 0.01, 2 }, new List<double> { 20 } } },
                { "Азот", new List<List<double>> { new List<double> { 0.1, 5 }, new List<double> { 23 } } },
                { "Сероводород", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 21 } } },
                { "Метилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 25 } } },
                { "Этилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 25 } } }
            };

            // Combines the keys of Table8 and Table5, 3 plus 16 for 19 rows, and so uses the "н-"
            // hydrocarbon names. Each row keeps only the first value of its source row. Водород
            // comes from {19.5, 39} in Table5 as 19.5, and Метилмеркаптан comes from {20, 33.5} in
            // Table8 as 20. The ranges are copied from the source tables unchanged, including
            // Неопентан's 0.0005 to 0.2 from Table5.
            Table60 = new Dictionary<string, List<List<double>>>
            {
                { "Сероводород", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 10 } } },
                { "Метилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 20 } } },
                { "Этилмеркаптан", new List<List<double>> { new List<double> { 0.0001, 0.007 }, new List<double> { 20 } } },
                { "Метан", new List<List<double>> { new List<double> { 55, 90 }, new List<double> { 1.2 } } },
                { "Этан", new List<List<double>> { new List<double> { 3, 12 }, new List<double> { 2.5 } } },
                { "Пропан", new List<List<double>> { new List<double> { 3, 25 }, new List<double> { 2.5 } } },
                { "Изобутан", new List<List<double>> { new List<double> { 0.5, 5 }, new List<double> { 3.5 } } },
                { "н-Бутан", new List<List<double>> { new List<double> { 0.5, 10 }, new List<double> { 2.5 } } },
                { "Изопентан", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 7 } } },
                { "н-Пентан", new List<List<double>> { new List<double> { 0.05, 3 }, new List<double> { 6 } } },
                { "н-Гексан", new List<List<double>> { new List<double> { 0.02, 2 }, new List<double> { 6 } } },
                { "Неопентан", new List<List<double>> { new List<double> { 0.0005, 0.2 }, new List<double> { 14 } } },
                { "н-Гептан", new List<List<double>> { new List<double> { 0.02, 3 }, new List<double> { 11.5 } } },
                { "н-Октан", new List<List<double>> { new List<double> { 0.01, 0.2 }, new List<double> { 22.5 } } },
                { "Диоксид углерода", new List<List<double>> { new List<double> { 0.05, 5 }, new List<double> { 11.5 } } },
                { "Гелий", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 25 } } },
                { "Водород", new List<List<double>> { new List<double> { 0.001, 0.5 }, new List<double> { 19.5 } } },
                { "Кислород", new List<List<double>> { new List<double> { 0.01, 2 }, new List<double> { 14 } } },
                { "Азот", new List<List<double>> { new List<double> { 0.1, 5 }, new List<double> { 17 } } }
            };
        }
    }
}
