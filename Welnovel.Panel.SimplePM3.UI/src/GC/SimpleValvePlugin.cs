/*
 * Base for plugins that edit a list of valve switch times. GetEditor wraps the context Param in a
 * SimpleValveParams inside a SimpleValveControl, StoreParam copies the control's times into a
 * Param, and GetVisualValue formats the times as text. Subclasses supply only the plugin Id and
 * the minimum and maximum entry counts that the control enforces on add and delete.
 * GetGraphicControl returns a new SimpleValveGraph on each call.
 */
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    public abstract class SimpleValvePlugin : IExtEdit, IPluginMetadata, IExtEditGraphicSupport
    {
        public abstract string Id { get; }

        /// <summary>
        /// The initializer sets Param before ValveParams, so when the ValveParams callback hooks
        /// StoreParam, the control already has its target Param. The version argument is not used.
        /// </summary>
        public object GetEditor(Param contextParam, string version)
        {
            return new SimpleValveControl
            {
                Param = contextParam,
                DataContext = contextParam,
                ValveParams = new SimpleValveParams(contextParam),
                MinParams = MinParamsCount,
                MaxParams = MaxParamsCount
            };
        }

        /// <summary>
        /// Writes to the param passed in, which need not be the control's own Param; anything but a
        /// SimpleValveControl is ignored.
        /// </summary>
        public void StoreParam(object editor, Param param)
        {
            var control = editor as SimpleValveControl;
            if (control == null)
                return;
            control.ValveParams.ToParam(param);
        }

        /// <summary>
        /// Re-reads the param rather than using an editor and joins each time formatted with its
        /// Format in the current culture. With a '.' decimal separator, times 0.5 and 2 with Format
        /// "F1" give "0.5; 2.0". An empty Assigned gives an empty string.
        /// </summary>
        public string GetVisualValue(Param param)
        {
            var vParam = new SimpleValveParams(param);
            return string.Join("; ", vParam.Select(p => p.Time.ToString(p.Format)));
        }

        protected abstract int MinParamsCount { get; }

        protected abstract int MaxParamsCount { get; }

        public GraphBase GetGraphicControl()
        {
            return new SimpleValveGraph();
        }
    }

    /// <summary>
    /// Allows 1 to 100 entries.
    /// </summary>
    public class Pm2ValvePlugin : SimpleValvePlugin
    {
        private const string ID = "Valve_Program";

        public override string Id
        {
            get { return ID; }
        }

        protected override int MinParamsCount
        {
            get { return 1; }
        }

        protected override int MaxParamsCount
        {
            get { return 100; }
        }
    }

    /// <summary>
    /// Allows 1 to 4 entries.
    /// </summary>
    public class Pm2StreamValvePlugin : SimpleValvePlugin
    {
        private const string ID = "StreamValve_Program";

        public override string Id
        {
            get { return ID; }
        }

        protected override int MinParamsCount
        {
            get { return 1; }
        }

        protected override int MaxParamsCount
        {
            get { return 4; }
        }
    }

    /// <summary>
    /// Same limits as Pm2ValvePlugin, 1 to 100, under its own Id.
    /// </summary>
    public class Pm2StreamValveExPlugin : SimpleValvePlugin
    {
        private const string ID = "StreamValveEx_Program";

        public override string Id
        {
            get { return ID; }
        }

        protected override int MinParamsCount
        {
            get { return 1; }
        }

        protected override int MaxParamsCount
        {
            get { return 100; }
        }
    }

    /// <summary>
    /// Allows 1 to 4 entries; Pm2StreamSwitchingTapPlugin inherits these limits.
    /// </summary>
    public class Pm2SwitchingTapPlugin : SimpleValvePlugin
    {
        private const string ID = "SwitchingTap_Program";

        public override string Id
        {
            get { return ID; }
        }

        protected override int MinParamsCount
        {
            get { return 1; }
        }

        protected override int MaxParamsCount
        {
            get { return 4; }
        }
    }

    /// <summary>
    /// Differs from its base only in Id.
    /// </summary>
    public class Pm2StreamSwitchingTapPlugin : Pm2SwitchingTapPlugin
    {
        private const string ID = "StreamSwitchingTap_Program";

        public override string Id
        {
            get { return ID; }
        }
    }

    /// <summary>
    /// A minimum of 0 lets the user delete every entry, and the maximum is 100; the three
    /// subclasses below differ only in Id.
    /// </summary>
    public abstract class CalnorenPumpBase : SimpleValvePlugin
    {
        protected override int MinParamsCount
        {
            get { return 0; }
        }

        protected override int MaxParamsCount
        {
            get { return 100; }
        }
    }

    public class CalnorenPumpIsocratic : CalnorenPumpBase
    {
        private const string ID = "CALNORENPump_Isocratic_SwitchIProgram";

        public override string Id
        {
            get { return ID; }
        }
    }

    public class CalnorenPumpBinary : CalnorenPumpBase
    {
        private const string ID = "CALNORENPump_Binary_SwitchIProgram";

        public override string Id
        {
            get { return ID; }
        }
    }

    public class CalnorenPumpQuaternary : CalnorenPumpBase
    {
        private const string ID = "CALNORENPump_Quaternary_SwitchIProgram";

        public override string Id
        {
            get { return ID; }
        }
    }
}
