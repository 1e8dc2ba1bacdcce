/*
 * Shows a combo box with the items true and false. Their display text comes from resource strings
 * when Type is YesNo, or from the True and False properties when Type is Custom. The constructor
 * watches SelectedValue through a DependencyPropertyDescriptor. On the first change the handler
 * unsubscribes, configures the shared converter and then fills ItemsSource. Items render through a
 * template whose TextBlock binds each item through that converter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class BoolComboBox : ComboBox
    {
        private DataTemplate _dataTemplate;
        /// <summary>
        /// One converter per control, shared by the item template binding and by
        /// SetupConverterValues, so the labels depend on what was set at reload time.
        /// </summary>
        readonly BoolComboBoxConverter _converter = new BoolComboBoxConverter();

        public BoolComboBox()
        {
            // There is no plain event for SelectedValue, so the control subscribes through the
            // property descriptor.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Selector.SelectedValueProperty, typeof(ComboBox))
                .AddValueChanged(this, SelectedItemChanged);
            ItemTemplate = DataTemplate;
        }

        /// <summary>
        /// Built once per control on first access and cached in _dataTemplate.
        /// </summary>
        public DataTemplate DataTemplate
        {
            get
            {
                if (_dataTemplate != null)
                {
                    return _dataTemplate;
                }
                var factory = new FrameworkElementFactory(typeof(TextBlock));
                factory.SetValue(TextBlock.TextProperty, new Binding
                {
                    Converter = _converter
                });
                _dataTemplate = new DataTemplate
                {
                    VisualTree = factory
                };

                return _dataTemplate;
            }
        }

        /// <summary>
        /// Type, True and False are only read when the items are loaded, so changing them after the
        /// first selection has no effect.
        /// </summary>
        public BoolComboBoxType Type { get; set; }

        public string True { get; set; }

        public string False { get; set; }

        void SelectedItemChanged(object sender, EventArgs e)
        {
            // Unsubscribing first means the list is loaded only once, and later selection changes
            // do not reset ItemsSource.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Selector.SelectedValueProperty, typeof(ComboBox))
                .RemoveValueChanged(this, SelectedItemChanged);
            ((BoolComboBox)sender).ReloadValues();
        }

        private void ReloadValues()
        {
            SetupConverterValues();
            // The converter is configured before ItemsSource is set, so the items are generated
            // with the chosen labels.
            ItemsSource = new[] {true, false};
        }

        void SetupConverterValues()
        {
            // Any other Type value leaves the converter text unchanged.
            switch (Type)
            {
                case BoolComboBoxType.YesNo:
                    _converter.True = Properties.Resources.BoolComboBox_SetupConverterValues_Да;
                    _converter.False = Properties.Resources.BoolComboBox_SetupConverterValues_Нет;
                    break;
                case BoolComboBoxType.Custom:
                    _converter.True = True;
                    _converter.False = False;
                    break;
            }
        }
    }
}
