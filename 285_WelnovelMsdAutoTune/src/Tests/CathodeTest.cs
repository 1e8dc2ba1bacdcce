using System;
using System.Collections.Generic;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;

namespace Welnovel.Msd.AutoTune.Tests
{
  public class CathodeTest : QueueItem
  {
    private readonly IList<TestTableRow> _result;

    public CathodeTest()
    {
      // The four rows are fixed and the list is read-only, so rows cannot be added or removed;
      // only the contents of each row change.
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
  }
}
