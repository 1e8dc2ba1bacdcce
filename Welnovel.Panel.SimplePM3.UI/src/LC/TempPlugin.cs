/*
 * Serves as the base for temperature-program editors that differ only in their Id. GetEditor
 * builds a TemperatureControl over a TemperatureParams made from the parameter, and StoreParam
 * writes that collection back. GetGraphicControl supplies a TemperatureGraph for plotting.
 * OvenTempI and OvenTempII register this same behaviour under separate Ids.
 */
using System.Linq;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public abstract class TempPlugin : IExtEdit, IPluginMetadata, IExtEditGraphicSupport
    {
        public abstract string Id { get; }

        public object GetEditor(Param contextParam, string version)
        {
            return new TemperatureControl { TemperatureParams = new TemperatureParams(contextParam), DataContext = contextParam };
        }

        public void StoreParam(object editor, Param param)
        {
            if (!(editor is TemperatureControl control))
            {
                return;
            }

            control.TemperatureParams.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            // Builds a fresh TemperatureParams from the stored value and joins the temperatures,
            // each formatted with the parameter's format. For example, temperatures 150 and 200
            // with a plain format give "150 / 200".
            return string.Join(" / ", new TemperatureParams(param).Select(p => p.Temperature.ToString(param.Info.Format)));
        }

        public GraphBase GetGraphicControl()
        {
            return new TemperatureGraph();
        }

    }

    public class OvenTempI : TempPlugin
    {
		private const string ID = "WelnovelOven_RadiatorIProgram";
        public override string Id { get { return ID; } }
    }

    public class OvenTempII : TempPlugin
    {
		private const string ID = "WelnovelOven_RadiatorIIProgram";
        public override string Id { get { return ID; } }
    }
}
