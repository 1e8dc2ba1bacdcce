/*
 * Switches the filament on at the tune's emission current, reads one diagnostic frame and grades
 * continuity, emission current and regulation, then switches it off and grades the residual
 * current. The four rows built in the constructor are filled by fixed index in Run, so their order
 * here is the order Run relies on.
 */
using System;
using System.Collections.Generic;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using System.Linq;

namespace Welnovel.Msd.AutoTune.Tests
{
  public class CathodeTest : QueueItem
  {
    private readonly IList<TestTableRow> _result;

    public CathodeTest()
    {
      // Run writes these rows by index 0 to 3, so reordering them changes which check lands in
      // which row.
      _result = Array.AsReadOnly(new[]
                {
                    new TestTableRow(Resources.CathodeTest_Continuity),
                    new TestTableRow(Resources.CathodeTest_EmissionCurrent),
                    new TestTableRow(Resources.CathodeTest_Regulation),
                    new TestTableRow(Resources.CathodeTest_LeakageCurrent)
                });
    }

    public override string Name
    {
      get { return Resources.CathodeTest; }
    }

    public IList<TestTableRow> Result
    {
      get { return _result; }
    }

    /// <summary>
    /// Switches the cathode on at the tune's emission current: the filament must be whole and
    /// regulated and give that current within 10 %; switched off, the current must fall below 1.
    /// </summary>
    protected override bool Run(QueueState state, Action checkCancellation)
    {
      // Clearing first means an early false return leaves no values from a previous run.
      foreach (var row in Result) row.Clear();
      var connection = state.Msd.Connection;
      var emissionCurrent = state.Tune.EmissionCurrent;
      // The || short-circuits, so the filament is not switched on if the emission-current DAC
      // write fails.
      if (!connection.SetDac(DacChannel.EmCurrent, emissionCurrent) || !connection.SetDigital(DigitalState.FilOn)) return false;
      MsdExtension.Wait(checkCancellation, 3000);
      var diagnostic = connection.QueryDiagnostic();
      if (diagnostic == null) return false;
      Result[0].Cell.SetBoolValue(diagnostic.DigitalInOuts.HasFlag(DigitalState.FilOk));
      // The allowed deviation is a tenth of the set value, e.g. 3.5 for a setting of 35.
      Result[1].Cell.SetDeltaValue(diagnostic.Voltages.ECurr, emissionCurrent, emissionCurrent * 0.1);
      Result[2].Cell.SetBoolValue(diagnostic.DigitalInOuts.HasFlag(DigitalState.FilReg));
      // FilOn is passed as the second argument with None as the new state, switching the filament
      // off before the leakage reading.
      if (!connection.SetDigital(DigitalState.None, DigitalState.FilOn)) return false;
      MsdExtension.Wait(checkCancellation, 2000);
      diagnostic = connection.QueryDiagnostic();
      if (diagnostic == null) return false;
      Result[3].Cell.SetRangeValue(diagnostic.Voltages.ECurr, 0, 1);
      // Only a run where all four rows pass returns true.
      return Result.All(row => row.IsValid);
    }
  }
}
