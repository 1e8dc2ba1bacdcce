/*
 * Provides valve editor plugins that all share one implementation. GetEditor creates a
 * ValveControl bound to the context Param, and StoreParam asks that control to write its rows back
 * into the parameter. GetGraphicControl supplies a ValveGraph for the program graph. Subclasses
 * differ only in their Id, and one also names a different parameter that holds the valve's start
 * position.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// ПЛАГИН КЛАПАНА!
    /// </summary>
    public abstract class Plugin : IExtEdit, IPluginMetadata, IExtEditGraphicSupport
    {
        #region Implementation of IExtEdit

        public abstract string Id { get; }

        /// <summary>
        /// Both are set: Param drives the row list through ValveControl's change callback, while
        /// DataContext is the root of the start-position binding built from
        /// GetStartPositionParamName.
        /// </summary>
        public object GetEditor(Param contextParam, string version)
        {
            // Для плагинов кранов обязательным является передача DataContext и Param в качестве параметров теста и стартового положения для крана
            return new ValveControl(GetStartPositionParamName()) { Param = contextParam, DataContext = contextParam };
        }

        /// <summary>
        /// Если в плагине для задания стартового положения крана используется другой параметр, определите его имя переопределением этого свойства
        /// </summary>
        protected virtual string GetStartPositionParamName()
        {
            // The default entry looked up in the context parameter's Tag to bind the valve's start
            // position.
            return "StartPosition";
        }

        public void StoreParam(object editor, Param param)
        {
            // Editors that are not ValveControl are ignored.
            var ctrl = editor as ValveControl;
            if (ctrl == null)
                return;
            ctrl.StoreParam();
        }

        public string GetVisualValue(Param param)
        {
            // Valve parameters get no text summary.
            return null;
        }

        public GraphBase GetGraphicControl()
        {
            return new ValveGraph();
        }

        #endregion

    }

    public class PPlugin : Plugin
    {
        private const string ID = "P_Switch";
        public override string Id { get { return ID; } }
    }

    public class VPlugin : Plugin
    {
        private const string ID = "V_Switch";
        public override string Id { get { return ID; } }
    }

    public class DGPlugin : Plugin
    {
        private const string ID = "DG_Switch";
        public override string Id { get { return ID; } }
    }

    /// <summary>
    /// Плагин для модели, где два крана - клапан и вентоиль
    /// </summary>
    public class DGPValvelugin : Plugin
    {
        private const string ID = "DG_SwitchValve";
        public override string Id { get { return ID; } }

        /// <summary>
        /// For this model the start position is read from SPValve instead of the default
        /// StartPosition.
        /// </summary>
        protected override string GetStartPositionParamName()
        {
            return "SPValve";
        }
    }

    public class RvPlugin : Plugin
    {
        private const string ID = "RV_Switch";
        public override string Id { get { return ID; } }
    }

    public class PIDLampPlugin : Plugin
    {
        private const string ID = "PID_Switch";
        public override string Id { get { return ID; } }
    }

    public class ValcoValve : Plugin
    {
        private const string ID = "VVT_Switch";
        public override string Id { get { return ID; } }
    }

    public class CompresorValve : Plugin
    {
        private const string ID = "CMPR_Switch";
        public override string Id { get { return ID; } }
    }

}
