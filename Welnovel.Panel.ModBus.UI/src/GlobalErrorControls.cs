using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    /// <summary>
    /// The channel whose error sets a GlobalErrorParam serves.
    /// </summary>
    public class GlobalErrorSettingsControl : TextBox
    {
        public GlobalErrorSettingsControl()
        {
            SetBinding(TextProperty, new Binding(GlobalErrorParam.ChannelPropertyName));
        }
    }

    /// <summary>
    /// The three error masks of a GlobalErrorParam: panel, analytic, analog transmitter.
    /// </summary>
    public class GlobalErrorvalueControl : TextBlock
    {
        public GlobalErrorvalueControl()
        {
            var binding = new MultiBinding { StringFormat = "{0:X8} {1:X8} {2:X8}" };
            binding.Bindings.Add(new Binding(GlobalErrorParam.PanelPropertyName));
            binding.Bindings.Add(new Binding(GlobalErrorParam.AnalyticPropertyName));
            binding.Bindings.Add(new Binding(GlobalErrorParam.AnalogTransmitterPropertyName));
            SetBinding(TextProperty, binding);
        }
    }

    /// <summary>
    /// The method a ModBusMethodParam set last.
    /// </summary>
    public class MethodParamValueControl : TextBlock
    {
        public MethodParamValueControl()
        {
            SetBinding(TextProperty, new Binding(nameof(ModBusMethodParam.Method)));
        }
    }
}
