/*
 * Exposes noise control as a process plugin whose metadata comes from resources. Run passes the
 * data, settings and log on to NoiseControlCalculation. It does not forward the ParallelOptions,
 * so its token is never checked from here.
 */
using System.Threading.Tasks;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
  public class NoiseControlProcess : IProcessPlugin
  {
    public const string Id = "Rennodex.Chromatogram.NoiseControl.Process";
    
    string IPluginMetadata.Id
    {
      get { return Id; }
    }

    int IPluginInfo.Order
    {
      get { return -1; }
    }

    /// <summary>
    /// Use, Name, Icon, Group and Description are public members that implement the interface
    /// implicitly. Id and Order are explicit implementations.
    /// </summary>
    public PluginUse Use
    {
      get { return PluginUse.NoiseControl; }
    }

    public string Name
    {
      get { return Resources.NoiseControlProcess_Name; }
    }

    public string Icon
    {
      get { return Resources.NoiseControlPlugin_Icon; }
    }

    public string Group
    {
      get { return Resources.NoiseControlProcess_Group; }
    }

    public string Description
    {
      get { return Resources.NoiseControlProcess_Name; }
    }

    public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
    {
      NoiseControlCalculation.Run(data, settings, log);
    }
  }
}
