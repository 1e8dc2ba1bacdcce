/*
 * Provides the Mode tab: a list of sampler modes shown in LbModes, plus three commands taken from
 * the control's XAML resources that add, remove and reset modes. New and reset modes are both
 * passed to ModeHelper.CopyMode together with the autosampler of the device in the tab's data
 * context. That data context must therefore be set before Add or Reset runs. ParamColumn supplies
 * a grid column that picks each mode parameter's editor from the runtime type of that parameter's
 * value.
 */
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.UserControls;
using Welnovel.Panel.UI.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZensaTia.Peripheral.UI.Controls
{
    public partial class ModeControl : UserControl, ITabControl
    {
        /// <summary>
        /// Registered as a dependency property with a default of false, so it can be bound and
        /// change-notified, unlike a plain property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked",
                                                                                                  typeof(bool),
                                                                                                  typeof(ModeControl),
                                                                                                  new PropertyMetadata(false));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public ModeControl()
        {
            InitializeComponent();
        }

        public string TabName
        {
            get { return Properties.Resources.ModeControl_TabName_Mode; }
        }

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.Always; }
        }

        /// <summary>
        /// Each command is looked up by key every time the sequence is enumerated. A key that is
        /// missing, or that holds something other than an IPluginCommand, yields a null entry.
        /// </summary>
        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return Resources["AddModeCommand"] as IPluginCommand;
                yield return Resources["RemoveModeComamnd"] as IPluginCommand;
                yield return Resources["ResetModeComamnd"] as IPluginCommand;
            }
        }

        /// <summary>
        /// This is a hard cast. A DataContext of another type throws, and a null context fails on
        /// the member access. A device that is not a Device yields null here.
        /// </summary>
        private Device Device
        {
            get {  return ((PperipheralTabContext)DataContext).PeripheralDevice as Device; }
        }

        private void AddModeExecute(IPluginCommand arg1, object arg2)
        {
            // The mode is seeded through the same routine that Reset uses before it is added to
            // the list.
            var mode = new SamplerMode();
            this.UpdateModeParams(mode);
            (LbModes.ItemsSource as Modes).Add(mode);
        }

        private bool AddModeCanExecute(IPluginCommand arg1, object arg2)
        {
            return true;
        }

        private void RemoveModeExecute(IPluginCommand arg1, object arg2)
        {
            (LbModes.ItemsSource as Modes).Remove(LbModes.SelectedItem as SamplerMode);
        }

        private bool RemoveModeCanExecute(IPluginCommand arg1, object arg2)
        {
            // This needs both a selection and at least two modes, so this command can never empty
            // the list. With one mode it returns false even when that mode is selected.
            return LbModes.Items.Count > 1 && LbModes.SelectedItem != null;
        }

        private void ResetModeExecute(IPluginCommand arg1, object arg2)
        {
            // The selected mode object itself is passed on, and the list entry is not replaced.
            // The selection therefore stays on the same item.
            UpdateModeParams(LbModes.SelectedItem as SamplerMode);
        }

        private bool ResetModeCanExecute(IPluginCommand arg1, object arg2)
        {
            return LbModes.SelectedItem != null;
        }

        private void UpdateModeParams(SamplerMode mode)
        {
            // Add and Reset both go through here, so any change in how a mode is seeded affects
            // both.
            ModeHelper.CopyMode(Device.Autosampler, mode);
        }
    }

    /// <summary>
    /// The editor is chosen per row rather than per column: every editor binds through the column's
    /// own Binding, and its type follows the row's parameter value.
    /// </summary>
    public class ParamColumn : DataGridTextColumn
    {
        protected override System.Windows.FrameworkElement GenerateElement(System.Windows.Controls.DataGridCell cell, object dataItem)
        {
            var mdoeParameter = dataItem as ModeParameterBase;
            // A row that is not a ModeParameterBase gets an empty element, so the cell shows
            // nothing.
            if (mdoeParameter == null)
                return new FrameworkElement();

            // The type comes from the runtime value and not a declared type, so a null value
            // returned here would throw on GetType.
            Type valueType = mdoeParameter.GetValue<object>(new object()).GetType();
            // Source is the parameter itself, so the editor's enabled state follows the
            // parameter's IsEnabled whatever the cell's DataContext is.
            var enableBinding = new Binding("IsEnabled") { Source = mdoeParameter };

            // Branch order matters. Enums are tested first, then string, bool, double and int, and
            // anything else falls through to a plain TextBox.
            if (valueType.IsEnum)
            {
                FrameworkElement element = new EnumComboBox();
                element.SetBinding(EnumComboBox.SelectedValueProperty, Binding);
                element.SetBinding(EnumComboBox.IsEnabledProperty, enableBinding);

                return element;
            }
            else if (valueType.IsAssignableFrom(typeof(string)))
            {
                var element = new TextBox();
                element.SetBinding(TextBox.TextProperty, Binding);
                element.SetBinding(TextBox.IsEnabledProperty, enableBinding);

                return element;
            }
            else if (valueType == typeof(bool))
            {
                var element = new CheckBox();
                element.SetBinding(CheckBox.IsCheckedProperty, Binding);
                element.SetBinding(TextBox.IsEnabledProperty, enableBinding);

                return element;
            }
            else if (valueType.IsAssignableFrom(typeof(double)))
            {
                FrameworkElement element = new DoubleTextBox();
                element.SetBinding(DoubleTextBox.ValueProperty, Binding);
                element.SetBinding(DoubleTextBox.IsEnabledProperty, enableBinding);

                return element;
            }
            else if (valueType.IsAssignableFrom(typeof(int)))
            {
                FrameworkElement element = new IntTextBox();
                element.SetBinding(IntTextBox.ValueProperty, Binding);
                element.SetBinding(IntTextBox.IsEnabledProperty, enableBinding);

                return element;
            }
            else
            {
                // Any other value type is edited as text through the same column binding.
                var element = new TextBox();
                element.SetBinding(TextBox.TextProperty, Binding);
                element.SetBinding(TextBox.IsEnabledProperty, enableBinding);

                return element;
            }
        }
    }
}
