/*
 * Plugin entry point that reports its id and builds the editor control, giving it a new settings
 * object made from the plugin data and extras before the control loads.
 */
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using System;

namespace Welnovel.Chromatogram.CopyChannel.Process.UI
{
    public class CopyChannelProcessUI : IEditPlugin, IPluginMetadata
    {
        # region [   Interface Members    ]

        public String Id
        {
            get { return "Rennodex.Chromatogram.CopyChannel.Process"; }
        }

        public object GetUserControl(PluginData data, Extras settings)
        {
            return new CopyChannelProcessUC { Settings = new CopyChannelProcessSettings(Id, data, settings) };
        }
        
        #endregion 
    }
}
