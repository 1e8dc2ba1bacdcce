/*
 * Plugs a pump switch-program editor into the host's IExtEdit mechanism. GetEditor builds a
 * WelnovelPumpExtSwitchControl bound to the parameter, holding a WelnovelPumpProgram built from
 * that parameter, and StoreParam writes the program back through ToParam. The two MultiplePump
 * subclasses override only Id, so the same editor and storage serve three parameter ids.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    #region Pump
    public class WelnovelPumpExtSwitch : IExtEdit, IPluginMetadata
    {
        private const string ID = "WelnovelPump_ExtSwitchProgram";

        #region Implementation of IExtEdit

        public virtual string Id
        {
            get { return ID; }
        }

        public object GetEditor(Param contextParam, string version)
        {
            return new WelnovelPumpExtSwitchControl { DataContext = contextParam, Program = new WelnovelPumpProgram(contextParam) };
        }

        /// <summary>
        /// Editors of any other type are ignored and the parameter is left untouched.
        /// </summary>
        public void StoreParam(object editor, Param param)
        {
            var control = editor as WelnovelPumpExtSwitchControl;
            if (control == null) return;
            control.Program.ToParam(param);
        }

        /// <summary>
        /// Null means this editor supplies no summary text for the parameter.
        /// </summary>
        public string GetVisualValue(Param param)
        {
            return null;
        }
        #endregion
    }
    #endregion

    #region MultiplePump
    public class WelnovelMultiplePumpExtSwitchI : WelnovelPumpExtSwitch
    {
        private const string ID = "WelnovelMultiplePump_ExtSwitchProgramI";

        public override string Id
        {
            get { return ID; }
        }
    }

    public class WelnovelMultiplePumpExtSwitchII : WelnovelPumpExtSwitch
    {
        private const string ID = "WelnovelMultiplePump_ExtSwitchProgramII";

        public override string Id
        {
            get { return ID; }
        }
    }
    #endregion
}
