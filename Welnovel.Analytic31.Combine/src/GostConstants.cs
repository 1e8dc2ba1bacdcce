/*
 * Holds concentration-dependent reference tables, keyed by uppercase component name, and answers
 * lookups against them. Init must run first: it fills the static threshold fields and builds
 * Dictionary for either fractional or percent-scale concentrations, and calling it again replaces
 * both. GetItemByReference maps a Component to its GostTables by trying each of its names in
 * order. Each GostTables pairs two GTable piecewise-linear tables. GTable.GetFunc walks its GRow
 * ranges in order, evaluates the first row whose range holds the argument, and returns NaN when
 * none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
  static class GostConstants
  {
    /// <summary>
    /// These thresholds are shared with other code and stay 0 until Init runs. Each then takes its
    /// fractional-mode value (for example D100 = 1) or its percent-mode value (D100 = 100),
    /// depending on the flag.
    /// </summary>
    internal static double P001;
    internal static double P2;
    internal static double D1;
    internal static double D2;
    internal static double D5;
    internal static double D15;
    internal static double D40;
    internal static double D75;
    internal static double D99P8;
    internal static double D100;
    internal static double D98;
    internal static double D90;
    internal static double D102;
    internal static double D110;

    /// <summary>
    /// Maps uppercase component names to their table pair. It is null until Init runs, so
    /// GetItemByReference throws NullReferenceException if called earlier. Key lookup is
    /// case-sensitive, which is why names are uppercased before the lookup.
    /// </summary>
    internal static Dictionary<string, GostTables> Dictionary { get; private set; }

    /// <summary>
    /// concentrationInUnits selects the scale: true gives every threshold and intercept 1/100 of
    /// its value in the false branch, e.g. d0_1 is 0.001 instead of 0.1.
    /// </summary>
    public static void Init(bool concentrationInUnits)
    {
      // These locals are used only to build the tables, and each is named after its percent-scale
      // value.
      double d0_002, d0_005, d0_01, d0_1, d0_5, d10, d50;
      if (concentrationInUnits)
      {
        P001 = 0.00001;
        d0_002 = 0.00002;
        d0_005 = 0.00005;
        d0_01 = 0.0001;
        d0_1 = 0.001;
        P2 = 0.002;
        d0_5 = 0.005;
        D1 = 0.01;
        D2 = 0.02;
        D5 = 0.05;
        d10 = 0.1;
        D15 = 0.15;
        D40 = 0.4;
        d50 = 0.5;
        D75 = 0.75;
        D98 = 0.98;
        D90 = 0.9;
        D99P8 = 0.998;
        D100 = 1;
        D102 = 1.02;
        D110 = 1.10;
      }
      else
      {
        P001 = 0.001;
        d0_002 = 0.002;
        d0_005 = 0.005;
        d0_01 = 0.01;
        d0_1 = 0.1;
        P2 = 0.2;
        d0_5 = 0.5;
        D1 = 1;
        D2 = 2;
        D5 = 5;
        d10 = 10;
        D15 = 15;
        D40 = 40;
        d50 = 50;
        D75 = 75;
        D98 = 98;
        D90 = 90;
        D99P8 = 99.8;
        D100 = 100;
        D102 = 102;
        D110 = 110;
      }

      // Row intercepts are scaled by 1/100 in fractional mode, like the thresholds, while row
      // slopes stay unscaled. For f(x) = k1·x + k0, dividing both x and k0 by 100 divides the
      // result by 100 too. In percent mode, x = 0.5 with 0.14 and 0.006 gives 0.076; in fractional
      // mode, x = 0.005 with 0.14 and 0.00006 gives 0.00076.
      double k0_00006, k0_0002, k0_0001, k0_006, k0_0022, k0_022, k0_1, k0_22, k0_44, k0_75, k1_5;
      if (concentrationInUnits)
      {
        k0_00006 = 0.0000006;
        k0_0002 = 0.000002;
        k0_0001 = 0.000001;
        k0_006 = 0.00006;
        k0_0022 = 0.000022;
        k0_022 = 0.00022;
        k0_1 = 0.001;
        k0_22 = 0.0022;
        k0_44 = 0.0044;
        k0_75 = 0.0075;
        k1_5 = 0.015;
      }
      else
      {
        k0_00006 = 0.00006;
        k0_0002 = 0.0002;
        k0_0001 = 0.0001;
        k0_006 = 0.006;
        k0_0022 = 0.0022;
        k0_022 = 0.022;
        k0_1 = 0.1;
        k0_22 = 0.22;
        k0_44 = 0.44;
        k0_75 = 0.75;
        k1_5 = 1.5;
      }

      // Each entry lists the TableMeasure rows first and the TableStandart rows second, in the
      // GostTables constructor's order. Rows are written in ascending, touching ranges, which
      // GTable.GetFunc relies on. The two tables of one entry need not share bounds (ИЗОПЕНТАН's
      // second table stops at d0_5), so a value can be in range for one and NaN for the other.
      Dictionary = new Dictionary<string, GostTables>
      {
        {
          "МЕТАН", new GostTables(
                      new GTable { new GRow(d0_005, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "ЭТАН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, D5, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, D2, 0.028, k0_022) })
        },
        {
          "ЭТЕН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, D5, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, D2, 0.028, k0_022) })
        },
        {
          "ПРОПАН", new GostTables(
                      new GTable { new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, d10, 0.05, k0_1), 
                                   new GRow(d10, d50, 0.016, k0_44), 
                                   new GRow(d50, D99P8, -0.005, k1_5) },
                      new GTable { new GRow(d0_1, D1, 0.048, k0_0022), 
                                   new GRow(D1, d10, 0.028, k0_022),
                                   new GRow(d10, d50, 0.008, k0_22), 
                                   new GRow(d50, D99P8, -0.0025, k0_75) })
        },
        {
          "ПРОПЕН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, d10, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, d10, 0.028, k0_022) })
        },
        {
          "ИЗОБУТАН", new GostTables(
                      new GTable { new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, d10, 0.05, k0_1), 
                                   new GRow(d10, d50, 0.016, k0_44), 
                                   new GRow(d50, D98, -0.005, k1_5) },
                      new GTable { new GRow(d0_1, D1, 0.048, k0_0022), 
                                   new GRow(D1, d10, 0.028, k0_022),
                                   new GRow(d10, d50, 0.008, k0_22), 
                                   new GRow(d50, D98, -0.0025, k0_75) })
        },
        {
          "Н-БУТАН", new GostTables(
                      new GTable { new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, d10, 0.05, k0_1), 
                                   new GRow(d10, d50, 0.016, k0_44), 
                                   new GRow(d50, D98, -0.005, k1_5) },
                      new GTable { new GRow(d0_1, D1, 0.048, k0_0022), 
                                   new GRow(D1, d10, 0.028, k0_022),
                                   new GRow(d10, d50, 0.008, k0_22), 
                                   new GRow(d50, D98, -0.0025, k0_75) })
        },
        {
          "БУТЕН-1", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, D5, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, D5, 0.028, k0_022) })
        },
        {
          "ИЗОБУТЕН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, D5, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, D5, 0.028, k0_022) })
        },
        {
          "ТРАНС-БУТЕН-2", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, D5, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, D5, 0.028, k0_022) })
        },
        {
          "ЦИС-БУТЕН-2", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, D5, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, D5, 0.028, k0_022) })
        },
        {
          "БУТАДИЕН-1,3", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006), 
                                   new GRow(D1, D5, 0.05, k0_1) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022),
                                   new GRow(D1, D5, 0.028, k0_022) })
        },
        {
          "ИЗОПЕНТАН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, d0_5, 0.048, k0_0022) })
        },
        {
          "Н-ПЕНТАН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "2,2-ДИМЕТИЛПРОПАН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "ПЕНТЕН-1", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "3-МЕТИЛБУТЕН-1", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "2-МЕТИЛБУТЕН-1", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "ТРАНС-ПЕНТЕН-2", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "ЦИС-ПЕНТЕН-2", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "ГЕКСАН", new GostTables(
                      new GTable { new GRow(d0_002, d0_1, 0.20, k0_0002), 
                                   new GRow(d0_1, D1, 0.14, k0_006) },
                      new GTable { new GRow(d0_005, d0_1, 0.07, k0_00006), 
                                   new GRow(d0_1, D1, 0.048, k0_0022) })
        },
        {
          "МЕТАНОЛ", new GostTables(
                      new GTable { new GRow(P001, d0_01, 0.20, k0_0001) },
                      new GTable { new GRow(P001, d0_01, 0.07, k0_00006) })
        },
      };
    }

    /// <summary>
    /// Returns null for a null reference, or when none of its names, uppercased by current-culture
    /// rules, is a key. Names are tried in their own order and the first hit wins, so a component
    /// listing two known synonyms gets the table of the earlier one. Dictionary is read when the
    /// query runs, so the latest Init result is used.
    /// </summary>
    internal static GostTables GetItemByReference(Component reference)
    {
      return reference == null
               ? null
               : reference.Names
                          .Select(synonym => synonym.ToUpper())
                          .Where(name => Dictionary.ContainsKey(name))
                          .Select(name => Dictionary[name])
                          .FirstOrDefault();
    }
  }

  /// <summary>
  /// Pairs the two tables built for one component; callers pick which one to evaluate, and both are
  /// assigned only in the constructor.
  /// </summary>
  class GostTables
  {
    internal GTable TableMeasure { get; private set; }

    internal GTable TableStandart { get; private set; }

    internal GostTables(GTable tableMeasure, GTable tableStandart)
    {
      TableMeasure = tableMeasure;
      TableStandart = tableStandart;
    }
  }

  /// <summary>
  /// An ordered list of ranges forming a piecewise-linear function. Rows must be ascending and
  /// touching, since GetFunc takes the first row that matches.
  /// </summary>
  class GTable : List<GRow>
  {
    /// <summary>
    /// LowBound and HighBound read the first row's minimum and the last row's maximum. On an empty
    /// table, the indexer throws ArgumentOutOfRangeException and Last() throws
    /// InvalidOperationException.
    /// </summary>
    internal double LowBound { get { return this[0].MinValue; } }

    internal double HighBound { get { return this.Last().MaxValue; } }

    /// <summary>
    /// Only the first row is closed at its lower end; later rows exclude their minimum, so a shared
    /// boundary belongs to the lower row. In percent mode for МЕТАН's first table, x = 0.1 hits row
    /// 0 and gives 0.20·0.1 + 0.0002 = 0.0202, while x = 0.5 falls to row 1 and gives 0.076. x =
    /// 0.001 or x = 2 matches no row and yields NaN, as does a NaN input or an empty table.
    /// </summary>
    public double GetFunc(double x)
    {
      for (int i = 0; i < Count; i++)
      {
        var row = this[i];
        bool isRowIntoRange = (i == 0) ? row.ContainsFirst(x) : row.Contains(x);
        if (isRowIntoRange)
        {
          return row.GetNormativValue(x);
        }
      }
      // Out-of-range input is signalled by NaN rather than an exception, so callers must test with
      // double.IsNaN, since NaN never compares equal to itself.
      return Double.NaN;
    }
  }

  /// <summary>
  /// One linear segment, made of a value range plus a slope and an intercept, none of which change
  /// after construction.
  /// </summary>
  class GRow
  {
    private readonly double _k1;
    private readonly double _k0;

    internal double MinValue { get; private set; }

    internal double MaxValue { get; private set; }

    /// <summary>
    /// The argument order is bounds first, then slope k1, then intercept k0, matching literal rows
    /// in Init such as GRow(d0_1, D1, 0.14, k0_006).
    /// </summary>
    internal GRow(double minValue, double maxValue, double k1, double k0)
    {
      MinValue = minValue;
      MaxValue = maxValue;
      _k1 = k1;
      _k0 = k0;
    }

    /// <summary>
    /// Half-open (MinValue, MaxValue], used for every row after the first so that a boundary is not
    /// claimed twice.
    /// </summary>
    public bool Contains(double value)
    {
      return value > MinValue && value <= MaxValue;
    }

    /// <summary>
    /// Closed [MinValue, MaxValue], used only for a table's first row so that its lowest bound is
    /// included.
    /// </summary>
    public bool ContainsFirst(double value)
    {
      return value >= MinValue && value <= MaxValue;
    }

    /// <summary>
    /// Evaluates the line without checking the range, so the caller must choose the row first. A
    /// negative slope is allowed: ПРОПАН's last first-table row, with -0.005 and 1.5, gives 1.25 at
    /// x = 50 and about 1.001 at x = 99.8 in percent mode.
    /// </summary>
    public double GetNormativValue(double value)
    {
      return _k1 * value + _k0;
    }
  }
}
