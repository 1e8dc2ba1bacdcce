/*
 * Serves as the base for valve-program editors that differ only in their Id. GetEditor returns a
 * ValveControl over a ValveParams built from the parameter, and StoreParam writes the rows back as
 * the flat time/position list. GetGraphicControl supplies a ValveGraph for plotting.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public abstract class ValvePluginBase : IExtEdit, IPluginMetadata, IExtEditGraphicSupport
    {
        public abstract string Id { get; }

        public object GetEditor(Param contextParam, string version)
        {
            return new ValveControl { DataContext = contextParam,  ValveParams = new ValveParams(contextParam) };
        }

        public void StoreParam(object editor, Param param)
        {
            if (!(editor is ValveControl control))
            {
                return;
            }

            control.ValveParams.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            // No text summary is produced for valve programs.
            return null;
        }

        public GraphBase GetGraphicControl()
        {
            return new ValveGraph();
        }
    }

    public class WelnovelOvenValveIPlugin : ValvePluginBase
    {
        private const string ID = "WelnovelOven_ValveIProgram";
        public override string Id => ID;
    }

    public class WelnovelOvenValveIIPlugin : ValvePluginBase
    {
        private const string ID = "WelnovelOven_ValveIIProgram";
        public override string Id => ID;
    }
}
