using System.Windows.Controls;
using System.Windows.Data;

namespace ZensaTia.Peripheral.UI.Controls
{
    /// <summary>
    /// Editing control of the sampler-mode column: picks one of the device's modes for the
    /// scheduler row (PeripheralSettings.Internal.ModeId).
    /// </summary>
    public class ModeSelectorControl : ComboBox
    {
        public ModeSelectorControl()
        {
            DisplayMemberPath = "Name";
            SelectedValuePath = "Id";
            SetBinding(ItemsSourceProperty, new Binding("PeripheralSettings.Device.Modes"));
            SetBinding(SelectedValueProperty, new Binding("PeripheralSettings.Internal.ModeId") { Mode = BindingMode.TwoWay });
        }
    }

    /// <summary>
    /// View control of the sampler-mode column: the name of the row's mode.
    /// </summary>
    public class ModeSelectorViewControl : TextBlock
    {
        public ModeSelectorViewControl()
        {
            var binding = new MultiBinding { Converter = new ModeConverter() };
            binding.Bindings.Add(new Binding("PeripheralSettings.Internal.ModeId"));
            binding.Bindings.Add(new Binding("PeripheralSettings.Device.Modes"));
            SetBinding(TextProperty, binding);
        }
    }
}
