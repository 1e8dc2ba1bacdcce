/*
 * Registers the Valco valve editor under the VV_Switch Id. It creates a ValcoValveControl with a
 * row collection built from the context parameter, and it writes that collection back on store. A
 * parameter is summarized as its list of switching times.
 */
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    internal class ValcoValvePlugin : IExtEdit, IPluginMetadata
    {
        private const string ID = "VV_Switch";

        public string Id { get { return ID; } }

        #region IExtEdit Member

        public object GetEditor(Param contextParam, string version)
        {

             return  new ValcoValveControl
             {
                 DataContext = contextParam, 
                 ValcoValveParams = new ValcoValveParams(contextParam)
             };
        }

        public void StoreParam(object editor, Param param)
        {
            var ctrl = editor as ValcoValveControl;
            if (ctrl == null)
                return;
            ctrl.ValcoValveParams.ToParam(param);
        }
        
        public string GetVisualValue(Param param)
        {
            // Each row's Time is formatted with the parameter's Format and joined with " / ". For
            // example, times 0.5 and 2 with format "0.0" give "0.5 / 2.0".
            return string.Join(
                " / ",
                new ValcoValveParams(param).Select(v => v.Time.ToString(param.Info.Format)).ToArray()
                );
        }

        #endregion
        
    }
}
