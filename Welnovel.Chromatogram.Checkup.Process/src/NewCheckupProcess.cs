/*
 * Connects the checkup calculation to the chromatogram plugin host. Its fixed metadata comes from
 * resources, and it adds one shared report template on Init and removes it on Clear. Run empties
 * the current error list, then hands the data, extras and log to NewCheckupCalculation together
 * with a cancellation callback. Questions about user fields go to CheckupSettings.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Trace = System.Diagnostics.Trace;
using System.Threading.Tasks;

namespace Welnovel.Chromatogram.Checkup.Process
{
  public class NewCheckupProcess: IProcessPlugin, IPluginInit, IPluginUserField
  {
    public const string ID = "Rennodex.Chromatogram.NewCheckup.Process";
    
    string IPluginMetadata.Id
    {
      get { return ID; }
    }

    int IPluginInfo.Order
    {
      // Fixed order value reported to the host. It is lower than the -1 that NoiseControlProcess
      // reports.
      get { return -300; }
    }

    PluginUse IPluginInfo.Use
    {
      get { return PluginUse.Tools; }
    }

    string IPluginInfo.Name
    {
      get { return Resources.NewCheckupProcess_Name_Поверка2; }
    }
    string IPluginInfo.Icon
    {
      get { return Resources.NewCheckupPlugin_Icon; }
    }
    string IPluginInfo.Group
    {
      get { return Resources.CheckupPlugin_Group; }
    }

    string IPluginInfo.Description
    {
      get { return Resources.CheckupPlugin_Description; }
    }

    void IProcessPlugin.Run(PluginData data, Extras extras, ILog log,ParallelOptions parallel)
    {
      // Emptied before the calculation so that errors left from an earlier run are not mixed into
      // this one.
      ErrorList.Current.Clear();
      // Passes the token's ThrowIfCancellationRequested as a delegate. Each time the calculation
      // calls it after cancellation, it throws OperationCanceledException.
      NewCheckupCalculation.Calc(data, extras, parallel.CancellationToken.ThrowIfCancellationRequested, log);
    }

    /// <summary>
    /// One static instance for every plugin object, so Clear removes the same template that Init
    /// added.
    /// </summary>
    private static readonly ReportTemplate ReportTemplate =
      new ReportTemplate(Resources.CheckupPlugin_Name, Resources.NewCheckup);

    bool IPluginUserField.IsFieldUsing(string key)
    {
      return CheckupSettings.IsFieldUsing(key);
    }

    void IPluginInit.Init(PluginData data, Extras settings)
    {
      // The new object is not kept, so only the work its constructor does with the settings and
      // chromatogram matters here.
      new CheckupSettings(settings, data.Package.Chromatogram);
      data.ReportTemplates.Add(ReportTemplate);
    }

    void IPluginInit.Clear(PluginData data)
    {
      data.ReportTemplates.Remove(ReportTemplate);
    }
    
  }
}
