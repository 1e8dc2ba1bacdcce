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
    /// Every row group below is built from this list, so changing it changes the number and order
    /// of rows.
    /// </summary>
    private static readonly int[] Masses = { 69, 219, 502 };

    private readonly ReportTune _reportTune = new ReportTune();
    private readonly IList<TestTableRow> _result;

    #endregion

    public SystemTest()
    {
      // Three masses give 3+3+3+3+2+1 = 15 rows, matching the capacity.
      List<TestTableRow> items = new List<TestTableRow>(15);

      // ReSharper disable ImplicitlyCapturedClosure
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_Mass, mass))));
      // The isotope row uses the next mass, e.g. 70 for 69.
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_IsotopeMass, mass + 1))));
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_MassesRatio, mass + 1, mass))));
      items.AddRange(Masses.Select(mass => new TestTableRow(string.Format(Resources.SystemTest_MassWidth, mass))));
      // Ratios of each heavier mass to the first, e.g. 219/69 and 502/69; the first mass is
      // skipped to avoid a ratio to itself.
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
  }
}
