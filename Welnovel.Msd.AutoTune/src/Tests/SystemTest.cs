/*
 * Runs a report tune over three fixed masses and grades the resulting spectrum into fifteen result
 * rows. The table is laid out in blocks of Masses.Length rows: peak mass, isotope mass, isotope
 * ratio and peak width, one row per mass in each block. These are followed by the abundances of
 * the second and third masses relative to the first, and by the multiplier voltage. The
 * constructor builds the rows and Run fills them by computed offsets, so both depend on the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.AutoTune.Tests
{
  public class SystemTest : QueueItem
  {
    #region 私有域

    /// <summary>
    /// Row offsets in Run are multiples of this length, and the isotopeRatios array there holds
    /// exactly one limit pair per entry.
    /// </summary>
    private static readonly int[] Masses = { 69, 219, 502 };

    private readonly ReportTune _reportTune = new ReportTune();
    private readonly IList<TestTableRow> _result;

    #endregion

    public SystemTest()
    {
      // 4 blocks of 3 rows, 2 abundance rows and 1 multiplier row make 15.
      List<TestTableRow> items = new List<TestTableRow>(15);

      // ReSharper disable ImplicitlyCapturedClosure
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_Mass, mass))));
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_IsotopeMass, mass + 1))));
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_MassesRatio, mass + 1, mass))));
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_MassWidth, mass))));
      // Skip(1) yields the 219/69 and 502/69 rows at indices 12 and 13.
      items.AddRange(Masses.Skip(1).Select(mass => new TestTableRow(string.Format(Resources.SystemTest_MassesRatio, mass, Masses[0]))));
      items.Add(new TestTableRow(Resources.DetectorTest_Multiplier));
      // ReSharper restore ImplicitlyCapturedClosure

      _result = items.AsReadOnly();
    }

    public override string Name
    {
      get { return Resources.SystemTest; }
    }

    public IList<TestTableRow> Result
    {
      get { return _result; }
    }

    /// <summary>
    /// Runs the report tune over 69, 219 and 502 and checks the calibration gas spectrum: peak and
    /// isotope masses within 0.2, isotope ratios (about 1.1, 4.4 and 10 % for PFTBA), peak widths at
    /// half height 0.4 to 0.8, 219 and 502 relative to 69, and the multiplier voltage within the
    /// instrument's limit.
    /// </summary>
    protected override bool Run(QueueState state, Action checkCancellation)
    {
      foreach (var row in _result) row.Clear();
      // Settings are replaced on each run so the report tune scans exactly these masses.
      _reportTune.Settings = new ReportSettings { Masses = Masses.ToList() };
      if (!_reportTune.Run1(state, checkCancellation, state.Msd.WebEvent)) return false;
      // Indexed in parallel with Masses, so the report data must come back in the same mass order.
      var masses = _reportTune.Data.Masses;
      // Percent limits for the isotope intensity, one pair per mass index.
      var isotopeRatios = new[] { Tuple.Create(0.5, 2.0), Tuple.Create(3.0, 6.0), Tuple.Create(8.0, 12.0) };
      for (var i = 0; i < Masses.Length; i++)
      {
        _result[i].Cell.SetDeltaValue(masses[i].Mass, Masses[i], 0.2);
        // The isotope peak is expected one unit up, e.g. 70 ± 0.2 for 69.
        _result[Masses.Length + i].Cell.SetDeltaValue(masses[i].Isotope.Mass, Masses[i] + 1, 0.2);
        _result[2 * Masses.Length + i].Cell.SetRangeValue(masses[i].Isotope.RelIntensity, isotopeRatios[i].Item1, isotopeRatios[i].Item2);
        _result[3 * Masses.Length + i].Cell.SetRangeValue(masses[i].Width, 0.4, 0.8);
      }
      // Abundance in percent of the first mass, e.g. 219 at half the intensity of 69 gives 50,
      // inside 30 to 150.
      _result[4 * Masses.Length].Cell.SetRangeValue(masses[1].AbsIntensity / masses[0].AbsIntensity * 100, 30, 150);
      _result[4 * Masses.Length + 1].Cell.SetRangeValue(masses[2].AbsIntensity / masses[0].AbsIntensity * 100, 2, 50);
      // Index 14, the last row; the upper limit comes from the instrument configuration.
      _result[4 * Masses.Length + 2].Cell.SetRangeValue(state.Tune.CalcMultiplierVoltage(), 0, state.Msd.Connection.Context.Configuration.MaxMultiplierVoltage);
      return _result.All(row => row.IsValid);
    }
  }
}
