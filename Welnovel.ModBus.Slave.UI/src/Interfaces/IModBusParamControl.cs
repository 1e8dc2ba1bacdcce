using System;
using System.Windows;

namespace Welnovel.ModBus.Slave.UI.Interfaces
{
    /// <summary>
    /// Editor plugin of one ModBusParam type, found by ModBusEditorPluginManager in the "*ModBus*"
    /// assemblies: the settings control of the parameter column and the control of the value column.
    /// </summary>
    public interface IModBusParamControl
    {
        Type ParamType { get; }

        FrameworkElement GetSettingsControl();

        FrameworkElement GetValaueControl();
    }
}
