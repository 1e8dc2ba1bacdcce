/*
 * Exposes the settings-file name as a process setting, stored under the key CombineStream.Run
 * reads and with the same resource default.
 */
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;

namespace CombineStream
{
  public class CombineStreamSettings : BaseSettings
  {
    public string CombineSettingsName
    {
      get { return Get<string>("CombineSettingsName", Properties.Resources.SettingsName); }
      set { Set<string>("CombineSettingsName", value); }
    }

    public CombineStreamSettings(string id, PluginData data, Extras settings)
        : base(id, data, settings)
    {
    }
  }
}
