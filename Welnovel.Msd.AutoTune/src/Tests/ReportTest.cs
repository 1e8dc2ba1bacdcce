/*
 * Builds the final auto-tune report: a queue item that fills an XPS template from the results of
 * the tests executed before it. Run clones template fragments through OnCloneTemplates, which
 * emits one row per reported test, one row per system test result, and suggestion paragraphs for
 * failed result ranges. The static OnReplaceFragments then fills the serial ID and date fields.
 * Writing happens inside XpsReport.ThreadSta and CultureWrapper.Invoke, and the resulting path is
 * stored in Result.
 */
namespace Welnovel.Msd.AutoTune.Tests
{
  #region Using Directives

  using Welnovel.Msd.AutoTune.Helpers;
  using Welnovel.Msd.AutoTune.Properties;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;

  #endregion Using Directives


  public class ReportTest : QueueItem
  {
    #region Fields

    private string _result;

    #endregion Fields


    #region Methods

    public override string Name
    {
      get { return Resources.ReportTest; }
    }


    public string Result
    {
      get { return _result; }
      private set { SetProperty(ref _result, value); }
    }


    /// <summary>
    /// Yields the nine tests in a fixed order, then a ReportTest whose QueueItems is the same
    /// array, so the report inspects exactly the instances yielded before it. Each enumeration
    /// builds fresh instances.
    /// </summary>
    public static IEnumerable<QueueItem> DefaultQueueItems
    {
      get
      {
        QueueItem[] items = new QueueItem[]
        {
          new PowerSupplyTest(),
          new LensTest(),
          new CathodeTest(),
          new DetectorTest(),
          new RodTest(),
          new LeakTest(),
          new FreqTest(),
          new GainTest(),
          new SystemTest()
        };
        foreach (QueueItem item in items)
          yield return item;
        yield return new ReportTest() { QueueItems = items };
      }
    }


    public IEnumerable<QueueItem> QueueItems { get; set; }


    /// <summary>
    /// Skips tests that were not executed. It also skips SystemTest, which has its own table, and
    /// the report item itself.
    /// </summary>
    private IEnumerable<QueueItem> GetReportedQueueItems()
    {
      return this.QueueItems.Where(item => item.IsExecuted && !(item is SystemTest) && !(item is ReportTest));
    }


    #region Summary

    [Localizable(false)]
    private static string GetResult(IEnumerable<object> errors)
    {
      // The verdict counts every entry, nulls included, but names are listed only if at least one
      // entry is non-null. For example, two nulls give just the failed text, while "A" and "B"
      // give the failed text followed by two lines starting with "- ".
      string verdict = (errors.Any() ? Resources.ReportTest_Failed : Resources.ReportTest_Passed);
      if (errors.Any(v => v != null))
        return verdict + ":\n- " + string.Join("\n- ", errors);
      else
        return verdict;
    }


    /// <summary>
    /// Fills a TestRow. Test gets the item name, and Result gets a verdict built from that test
    /// type's failed entries; an unknown fragment id or item type yields an empty string.
    /// </summary>
    private static string OnReplaceTestFragments(string fragmentId, QueueItem item)
    {
      switch (fragmentId)
      {
        case "Test":
          return item.Name;
        case "Result":
          PowerSupplyTest powerSupply = item as PowerSupplyTest;
          if (powerSupply != null)
            return GetResult(powerSupply.Result.Where(v => !v.IsValueInRange || !v.IsMinMaxInRange).Select(v => v.Name));
          LensTest lens = item as LensTest;
          if (lens != null)
            return GetResult(lens.Result.Where(v => !v.IsInRange).Select(v => v.Channel.ToString()));
          CathodeTest cathode = item as CathodeTest;
          if (cathode != null)
            return GetResult(cathode.Result.Where(v => !v.IsValid).Select(v => v.Name));
          DetectorTest detector = item as DetectorTest;
          if (detector != null)
            return GetResult(detector.Result.Where(v => !v.IsValid).Select(v => v.Name));
          RodTest rod = item as RodTest;
          if (rod != null)
            return GetResult(rod.Result.Where(v => !v.IsValid).Select(v => v.Name));
          LeakTest leak = item as LeakTest;
          if (leak != null)
          {
            // Leak, frequency and gain failures are projected to null, so their row shows only the
            // verdict.
            string res = GetResult(leak.Result.Where(v => !v.IsValid).Select(v => default(object)));

            // Appends the value of the first row whose name contains the test name, with one
            // decimal and a percent sign; for example, 2.46 becomes ": 2.5%".
            var file = leak.Result.FirstOrDefault(v => v.Name.Contains(item.Name));
            if (file != null)
              res += string.Format(": {0:f1}%", file.Cell.Value);

            return res;
          }
          FreqTest freq = item as FreqTest;
          if (freq != null)
            return GetResult(freq.Result.Where(v => !v.IsValid).Select(v => default(object)));
          GainTest gain = item as GainTest;
          if (gain != null)
            return GetResult(gain.Result.Where(v => !v.IsValid).Select(v => default(object)));
          SystemTest system = item as SystemTest;
          if (system != null)
            return GetResult(system.Result.Where(v => !v.IsValid).Select(v => v.Name));

          break;
      }
      return string.Empty;
    }


    /// <summary>
    /// Value formats double cells with the format string held in the fragment, and other cells with
    /// ToString. Range shows the cell's message.
    /// </summary>
    private static string OnReplaceSystemFragments(XpsReportFragment fragment, TestTableRow row)
    {
      switch (fragment.Id)
      {
        case "Param":
          return row.Name;
        case "Value":
          if (row.Cell.Value is double)
            return ((double)row.Cell.Value).ToString(fragment.Value);
          else
            return row.Cell.Value.ToString();
        case "Range":
          return row.Cell.Message;
        case "Result":
          return row.IsValid ? Resources.ReportTest_Passed : Resources.ReportTest_Failed;
      }
      return string.Empty;
    }


    /// <summary>
    /// Returns the first item of type T, or null if there is none or it was not executed. Later
    /// items of the same type are never considered.
    /// </summary>
    private T GetExecutedQueueItem<T>() where T : QueueItem
    {
      var item = QueueItems.OfType<T>().FirstOrDefault();
      return (item == null || !item.IsExecuted) ? default(T) : item;
    }


    /// <summary>
    /// Callback for XpsReport.CloneTemplates that returns zero or more filled copies of a template
    /// fragment. A table is emitted only when it will have rows, and its nested row templates come
    /// back through this method.
    /// </summary>
    private IEnumerable<string> OnCloneTemplates(XpsReportFragment fragment)
    {
      if (fragment.Id == "TestTable")
      {
        if (this.GetReportedQueueItems().Any())
          yield return XpsReport.CloneTemplates(fragment.Value, OnCloneTemplates);
      }
      else if (fragment.Id == "TestRow")
      {
        foreach (QueueItem item in this.GetReportedQueueItems())
          yield return XpsReport.ReplaceFragments(fragment.Value, f => OnReplaceTestFragments(f.Id, item));
      }
      else if (fragment.Id == "SystemTable")
      {
        if (this.GetExecutedQueueItem<SystemTest>() != null)
          yield return XpsReport.CloneTemplates(fragment.Value, OnCloneTemplates);
      }
      else if (fragment.Id == "SystemRow")
      {
        SystemTest system = this.GetExecutedQueueItem<SystemTest>();
        if (system != null)
        {
          foreach (TestTableRow row in system.Result)
            yield return XpsReport.ReplaceFragments(fragment.Value, f => OnReplaceSystemFragments(f, row));
        }
      }
      else if (fragment.Id == "Suggestion")
      {
        SystemTest suggestion = this.GetExecutedQueueItem<SystemTest>();
        if (suggestion != null)
        {
          // Suggestions rely on fixed positions in the system test result. Rows 0 to 5 select the
          // mass scale text, 6 to 11 resolution, 12 and 13 ion source, and 14 multiplier. Each
          // range containing a failed row adds one paragraph, and so does a failed leak test.
          var suggestion_MassScale = suggestion.Result.Skip(0).Take(6);
          if (suggestion_MassScale.Any(row => !row.IsValid))
            yield return XpsReport.ReplaceFragments(fragment.Value, f => Resources.ReportTest_MassScale);
            

          var suggestion_Resolution = suggestion.Result.Skip(6).Take(6);
          if (suggestion_Resolution.Any(row => !row.IsValid))
            yield return XpsReport.ReplaceFragments(fragment.Value, f => Resources.ReportTest_Resolution);

          var suggestion_IonSource = suggestion.Result.Skip(12).Take(2);
          if (suggestion_IonSource.Any(row => !row.IsValid))
            yield return XpsReport.ReplaceFragments(fragment.Value, f => Resources.ReportTest_IonSource);

          var suggestion_Multiplier = suggestion.Result.Skip(14).Take(1);
          if (suggestion_Multiplier.Any(row => !row.IsValid))
            yield return XpsReport.ReplaceFragments(fragment.Value, f => Resources.ReportTest_Multiplier);

          var leak = this.GetExecutedQueueItem<LeakTest>();
          if (leak != null && leak.Result.Any(row => !row.IsValid))
            yield return XpsReport.ReplaceFragments(fragment.Value, f => Resources.ReportTest_Leak);
        }
      }
    }


    /// <summary>
    /// Writes the filled template to DataStorage.Path as TestName plus ".xps", running inside
    /// CultureWrapper.Invoke.
    /// </summary>
    private void OnReplaceFragments(Stream output)
    {
      var cultureWrapper = new CultureWrapper();
      var serialId = "XXXXXXXX";

      string path = Path.Combine(DataStorage.Path, DataStorage.TestName + ".xps");
      Func<XpsReportFragment, string> replaceFragments = f => OnReplaceFragments(f, serialId);
      Action action = () => XpsReport.WriteXps(XpsReport.ReplaceFragments(XpsReport.CloneTemplates(ReportStorage.TestTemplateContents, OnCloneTemplates), replaceFragments), path);
      cultureWrapper.Invoke(action);
    }


    /// <summary>
    /// Fills the document-wide fields: SerialId, and DateTime as the current local time in the
    /// format held by the fragment. Other ids become empty.
    /// </summary>
    private static string OnReplaceFragments(XpsReportFragment fragment, string serialId)
    {
      switch (fragment.Id)
      {
        case "SerialId":
          return serialId;
        case "DateTime":
          return DateTime.Now.ToString(fragment.Value);
      }
      return string.Empty;
    }

    #endregion Summary

    #endregion Methods

    /// <summary>
    /// Writes the test report of the queue's executed tests into the instrument's test reports;
    /// Result is its path. It is shown when the run is interactive.
    /// </summary>
    protected override bool Run(QueueState state, Action checkCancellation)
    {
      // The instrument's serial ID both names the report path and fills the SerialId field.
      var serialId = state.Msd.Connection.Identify.SerialId;
      var path = ReportStorage.GenerateReportPath(serialId, ReportStorage.Test);
      var cultureWrapper = new CultureWrapper();
      // Cloning, filling and writing all complete inside this call before Result is set and the
      // file is shown.
      XpsReport.ThreadSta(() => cultureWrapper.Invoke(() =>
        XpsReport.WriteXps(XpsReport.ReplaceFragments(XpsReport.CloneTemplates(ReportStorage.TestTemplateContents, OnCloneTemplates), f => OnReplaceFragments(f, serialId)), path)));
      Result = path;
      if (state.IsInteractive)
        XpsReport.ShowXps(path);
      // Returns true whenever writing finishes, because no failure is caught here.
      return true;
    }
  }
}
