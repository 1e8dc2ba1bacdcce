/*
 * Holds fixed reference data for a gas-composition calculation as static arrays of small row
 * classes, with one row per named component from метан through водород. Two range tables give a
 * Min and Max per component and carry settable x and Ux fields for per-run values. Two property
 * tables give Z and bSqrt pairs and a molar mass per component. Because the tables are static,
 * every instance and caller shares the same row objects, and rows line up only by their Name
 * string and their position.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Acts only as a container: every table is a static field and every row type is nested, so
    /// outside code reaches them as Mvi263_12ex.GostTableA, Mvi263_12ex.GostTableClass and so on.
    /// </summary>
    public class Mvi263_12ex
    {
        /// <summary>
        /// Does nothing. Creating an instance gives no separate copy of the tables, which belong to
        /// the type and are built once, when the type is first used.
        /// </summary>
        public Mvi263_12ex()
        {
        }

        /// <summary>
        /// Nineteen range rows in the same order as GostTableA without its leading метан row, so
        /// GostTable1[i] names the same component as GostTableA[i + 1]; for example, GostTable1[1]
        /// and GostTableA[2] are both пропан. Some limits differ from GostTableA: гексаны and c6+
        /// start at 0.003 here and 0.01 there, the heavier groups and бензол start at 0.003 here
        /// and 0.005 there, and гелий runs 0.03 to 0.1 here but 0.003 to 0.005 there. The field is
        /// not readonly, so the whole array can also be replaced.
        /// </summary>
        public static GostTableClass[] GostTable1 = new GostTableClass[]
            {
                new GostTableClass {Name = "этан", Min = 15, Max = 32},
                new GostTableClass {Name = "пропан", Min = 5, Max = 30},
                new GostTableClass {Name = "изобутан", Min = 0.1, Max = 7},
                new GostTableClass {Name = "н-бутан", Min = 0.1, Max = 7},
                new GostTableClass {Name = "изопентан", Min = 0.01, Max = 2},
                new GostTableClass {Name = "н-пентан", Min = 0.01, Max = 2},
                new GostTableClass {Name = "гексаны", Min = 0.003, Max = 1.5},
                new GostTableClass {Name = "c6+", Min = 0.003, Max = 1.5},
                new GostTableClass {Name = "гептаны", Min = 0.003, Max = 0.6},
                new GostTableClass {Name = "c7+", Min = 0.003, Max = 0.6},
                new GostTableClass {Name = "октаны", Min = 0.003, Max = 0.1},
                new GostTableClass {Name = "c8+", Min = 0.003, Max = 0.1},
                new GostTableClass {Name = "бензол", Min = 0.003, Max = 0.009},
                new GostTableClass {Name = "толуол", Min = 0.002, Max = 0.005},
                new GostTableClass {Name = "диоксид углерода", Min = 0.9, Max = 1.3},
                new GostTableClass {Name = "кислород", Min = 0.005, Max = 0.05},
                new GostTableClass {Name = "азот", Min = 0.3, Max = 6.5},
                new GostTableClass {Name = "гелий", Min = 0.03, Max = 0.1},
                new GostTableClass {Name = "водород", Min = 0.003, Max = 0.005}
            };

        /// <summary>
        /// Twenty range rows in the same order as GostTableB2 and GostTableB1, so one index selects
        /// the same component in all three tables. Index 0 is метан, with Min and Max both 0, so
        /// exactly 0 is the only value inside its range. In every row Min does not exceed Max.
        /// </summary>
        public static GostTableClass[] GostTableA = new GostTableClass[]
            {
                new GostTableClass {Name = "метан", Min = 0, Max = 0},
                new GostTableClass {Name = "этан", Min = 15, Max = 32},
                new GostTableClass {Name = "пропан", Min = 5, Max = 30},
                new GostTableClass {Name = "изобутан", Min = 0.1, Max = 7},
                new GostTableClass {Name = "н-бутан", Min = 0.1, Max = 7},
                new GostTableClass {Name = "изопентан", Min = 0.01, Max = 2},
                new GostTableClass {Name = "н-пентан", Min = 0.01, Max = 2},
                new GostTableClass {Name = "гексаны", Min = 0.01, Max = 1.5},
                new GostTableClass {Name = "c6+", Min = 0.01, Max = 1.5},
                new GostTableClass {Name = "гептаны", Min = 0.005, Max = 0.6},
                new GostTableClass {Name = "c7+", Min = 0.005, Max = 0.6},
                new GostTableClass {Name = "октаны", Min = 0.005, Max = 0.1},
                new GostTableClass {Name = "c8+", Min = 0.005, Max = 0.1},
                new GostTableClass {Name = "бензол", Min = 0.005, Max = 0.009},
                new GostTableClass {Name = "толуол", Min = 0.002, Max = 0.005},
                new GostTableClass {Name = "диоксид углерода", Min = 0.9, Max = 1.3},
                new GostTableClass {Name = "кислород", Min = 0.005, Max = 0.05},
                new GostTableClass {Name = "азот", Min = 0.3, Max = 6.5},
                new GostTableClass {Name = "гелий", Min = 0.003, Max = 0.005},
                new GostTableClass {Name = "водород", Min = 0.003, Max = 0.005}
            };

        /// <summary>
        /// One range row. The initializers above set Name, Min and Max, but not x and Ux, so those
        /// two start at 0 until a caller assigns them.
        /// </summary>
        public class GostTableClass
        {
            public string Name { get; set; }
            public double Min { get; set; }
            public double Max { get; set; }
            /// <summary>
            /// Holds a per-run value inside a row that lives in a static array, so the value
            /// outlives the calculation that set it and is seen by the next one unless it is reset.
            /// </summary>
            public double x { get; set; }
            public double Ux { get; set; }
        }
        /// <summary>
        /// Per-component row with two sets of Z and bSqrt values, whose names end in 0 and 20.
        /// </summary>
        public class GostTableB2Class
        {
            public string Name { get; set; }
            public double Z0 { get; set; }
            public double bSqrt0 { get; set; }
            public double Z20 { get; set; }
            public double bSqrt20 { get; set; }
        }
        /// <summary>
        /// Per-component molar mass row, matched to the other tables only by its Name string.
        /// </summary>
        public class GostTableB1Class
        {
            public string Name { get; set; }
            public double MolarMass { get; set; }
        }
        /// <summary>
        /// Has the same five members as GostTableClass but is a distinct type, so a GostTableClass
        /// row cannot be assigned to it directly and its values must be copied property by
        /// property.
        /// </summary>
        public class Table1Class
        {
            public string Name { get; set; }
            public double Min { get; set; }
            public double Max { get; set; }
            public double x { get; set; }
            public double Ux { get; set; }
        }

        /// <summary>
        /// Twenty rows in the same order as GostTableA. In every row the 20 value is at least the 0
        /// value for Z and at most the 0 value for bSqrt; for example, метан goes from Z 0.9976 to
        /// 0.9981 and from bSqrt 0.049 to 0.0436. Being readonly only fixes the array reference,
        /// because the row properties keep public setters and can still be changed. The c6+, c7+
        /// and c8+ rows repeat the гексаны, гептаны and октаны values exactly.
        /// </summary>
        public static readonly GostTableB2Class[] GostTableB2 = new[]
            {
                new GostTableB2Class
                    {
                        // Names here must match the other tables character for character, since
                        // the tables share no key but Name. Further down, водород has negative
                        // bSqrt values and гелий has a bSqrt20 of 0.0, so code using these values
                        // must not assume they are positive.
                        Name = "метан",
                        Z0 = 0.9976,
                        bSqrt0 = 0.049,
                        Z20 = 0.9981,
                        bSqrt20 = 0.0436,
                    },
                new GostTableB2Class
                    {
                        Name = "этан",
                        Z0 = 0.99,
                        bSqrt0 = 0.1,
                        Z20 = 0.992,
                        bSqrt20 = 0.0894,
                    },
                new GostTableB2Class
                    {
                        Name = "пропан",
                        Z0 = 0.9789,
                        bSqrt0 = 0.1453,
                        Z20 = 0.9834,
                        bSqrt20 = 0.1288,
                    },
                new GostTableB2Class
                    {
                        Name = "изобутан",
                        Z0 = 0.9572,
                        bSqrt0 = 0.2069,
                        Z20 = 0.9682,
                        bSqrt20 = 0.1783,
                    },
                new GostTableB2Class
                    {
                        Name = "н-бутан",
                        Z0 = 0.958,
                        bSqrt0 = 0.2049,
                        Z20 = 0.971,
                        bSqrt20 = 0.1703,
                    },
                new GostTableB2Class
                    {
                        Name = "изопентан",
                        Z0 = 0.918,
                        bSqrt0 = 0.2864,
                        Z20 = 0.945,
                        bSqrt20 = 0.2345,
                    },
                new GostTableB2Class
                    {
                        Name = "н-пентан",
                        Z0 = 0.937,
                        bSqrt0 = 0.251,
                        Z20 = 0.953,
                        bSqrt20 = 0.2168,
                    },
                new GostTableB2Class
                    {
                        Name = "гексаны",
                        Z0 = 0.892,
                        bSqrt0 = 0.3286,
                        Z20 = 0.919,
                        bSqrt20 = 0.2846,
                    },
                new GostTableB2Class
                    {
                        Name = "c6+",
                        Z0 = 0.892,
                        bSqrt0 = 0.3286,
                        Z20 = 0.919,
                        bSqrt20 = 0.2846,
                    },
                new GostTableB2Class
                    {
                        Name = "гептаны",
                        Z0 = 0.83,
                        bSqrt0 = 0.4123,
                        Z20 = 0.876,
                        bSqrt20 = 0.3521,
                    },
                new GostTableB2Class
                    {
                        Name = "c7+",
                        Z0 = 0.83,
                        bSqrt0 = 0.4123,
                        Z20 = 0.876,
                        bSqrt20 = 0.3521,
                    },
                new GostTableB2Class
                    {
                        Name = "октаны",
                        Z0 = 0.742,
                        bSqrt0 = 0.5079,
                        Z20 = 0.817,
                        bSqrt20 = 0.4278,
                    },
                new GostTableB2Class
                    {
                        Name = "c8+",
                        Z0 = 0.742,
                        bSqrt0 = 0.5079,
                        Z20 = 0.817,
                        bSqrt20 = 0.4278,
                    },
                new GostTableB2Class
                    {
                        Name = "бензол",
                        Z0 = 0.909,
                        bSqrt0 = 0.3017,
                        Z20 = 0.936,
                        bSqrt20 = 0.253,
                    },
                new GostTableB2Class
                    {
                        Name = "толуол",
                        Z0 = 0.849,
                        bSqrt0 = 0.3886,
                        Z20 = 0.892,
                        bSqrt20 = 0.3286,
                    },
                new GostTableB2Class
                    {
                        Name = "диоксид углерода",
                        Z0 = 0.9933,
                        bSqrt0 = 0.0819,
                        Z20 = 0.9947,
                        bSqrt20 = 0.0728,
                    },
                new GostTableB2Class
                    {
                        Name = "кислород",
                        Z0 = 0.999,
                        bSqrt0 = 0.0316,
                        Z20 = 0.9993,
                        bSqrt20 = 0.0265,
                    },
                new GostTableB2Class
                    {
                        Name = "азот",
                        Z0 = 0.9995,
                        bSqrt0 = 0.0224,
                        Z20 = 0.9997,
                        bSqrt20 = 0.0173,
                    },
                new GostTableB2Class
                    {
                        Name = "гелий",
                        Z0 = 1.0005,
                        bSqrt0 = 0.0006,
                        Z20 = 1.0005,
                        bSqrt20 = 0.0,
                    },
                new GostTableB2Class
                    {
                        Name = "водород",
                        Z0 = 1.0006,
                        bSqrt0 = -0.0040,
                        Z20 = 1.0006,
                        bSqrt20 = -0.0051,
                    },
            };

        /// <summary>
        /// Twenty molar masses in the same order as GostTableB2, so GostTableB1[i].Name equals
        /// GostTableB2[i].Name for every i. Isomer pairs share a value: изобутан and н-бутан are
        /// both 58.123, and изопентан and н-пентан are both 72.15. Each c6+, c7+ and c8+ row copies
        /// the named group just before it, so a lookup by either name gives the same mass.
        /// </summary>
        public static readonly GostTableB1Class[] GostTableB1 = new[]
            {
                new GostTableB1Class {Name = "метан", MolarMass = 16.043},
                new GostTableB1Class {Name = "этан", MolarMass = 30.07},
                new GostTableB1Class {Name = "пропан", MolarMass = 44.097},
                new GostTableB1Class {Name = "изобутан", MolarMass = 58.123},
                new GostTableB1Class {Name = "н-бутан", MolarMass = 58.123},
                new GostTableB1Class {Name = "изопентан", MolarMass = 72.15},
                new GostTableB1Class {Name = "н-пентан", MolarMass = 72.15},
                new GostTableB1Class {Name = "гексаны", MolarMass = 86.177},
                new GostTableB1Class {Name = "c6+", MolarMass = 86.177},
                new GostTableB1Class {Name = "гептаны", MolarMass = 100.204},
                new GostTableB1Class {Name = "c7+", MolarMass = 100.204},
                new GostTableB1Class {Name = "октаны", MolarMass = 114.231},
                new GostTableB1Class {Name = "c8+", MolarMass = 114.231},
                new GostTableB1Class {Name = "бензол", MolarMass = 78.114},
                new GostTableB1Class {Name = "толуол", MolarMass = 92.141},
                new GostTableB1Class {Name = "диоксид углерода", MolarMass = 44.01},
                new GostTableB1Class {Name = "кислород", MolarMass = 31.9988},
                new GostTableB1Class {Name = "азот", MolarMass = 28.0135},
                new GostTableB1Class {Name = "гелий", MolarMass = 4.0026},
                new GostTableB1Class {Name = "водород", MolarMass = 2.0159},
            };
    }
}
