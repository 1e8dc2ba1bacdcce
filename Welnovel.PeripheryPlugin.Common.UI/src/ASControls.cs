/*
 * Builds the WPF tabs and the grid column that a peripheral plugin shows by default, and hands out
 * the data bindings they use. Every binding has a path but no source, so it resolves against the
 * DataContext of the element it is set on. That DataContext must expose PeripheralDevice,
 * PeripheralSettings and PeripheralPlugin for the paths to produce values. Binding objects are
 * created on first property read and cached in static fields, so one instance is set on many
 * controls, and WPF forbids changing a Binding after it has been used. Tab names come from
 * GetTabNameBinding, which joins a resource caption with the plugin name through TabNameConverter.
 */
using System;
using System.Collections.Generic;

using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.PeripheryPlugin.Common.UI.Properties;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    //Содержит привязки для элементов управления
    public static class ASControls
    {
        #region Fields

        /// <summary>
        /// Each field is filled by its matching property below and stays null until that property
        /// is first read.
        /// </summary>
        static Binding
            _methodStorageBinding,
            _samplePreparationStorageBinding,
            _configBinding,
            _deviceBinding,
            _samplePreparationVisibilityBinding,
            _peripheralDeviceBinding,
            _methodNameBinding,
            _samplePreparationNameBinding,
            _selectedItemBinding,
            _redRectangleBinding,
            _selectedSamplePreparationBinding,
            _methodsBinding,
            _samplePreparationBinding;

        #endregion Fields

        #region Методы

        /// <summary>
        /// Вкладки
        /// </summary>
        /// <param name="withConfig">Включая вкладку "Конфигурация"</param>
        /// <returns>Перечисление из вкладок</returns>
        public static IEnumerable<ITabControl> GetDefaultTabControls(bool withConfig = true)
        {
            // The method is an iterator, so nothing is created until the caller enumerates it, and
            // each enumeration builds new controls; the order is method tab, optional
            // configuration tab, then sample preparation tab.
            yield return GetDefaultMethodEdit();

            // When withConfig is false, only the two MethodEdit tabs are produced.
            if (withConfig)
                yield return ApplyConfigBinding(new ConfigEdit());

            // A second MethodEdit, bound to the sample preparation storage instead of the method
            // storage and also given the device.
            MethodEdit mes = new MethodEdit("default", true);
            BindingOperations.SetBinding(mes, MethodEdit.TabNameProperty, GetTabNameBinding(Resources.ASControls_GetDefaultTabControls_Пробоподготовка));
            BindingOperations.SetBinding(mes, MethodEdit.MethodStorageProperty, SamplePreparationStorageBinding);
            BindingOperations.SetBinding(mes, MethodEdit.BasePeripheralDeviceProperty, PeripheralDeviceBinding);
            // The tab's visibility is driven by PeripheralDevice.Config.ShowSamplePreparation,
            // converted by BoolToVisibility.
            BindingOperations.SetBinding(mes, UIElement.VisibilityProperty, SamplePreparationVisibilityBinding);

            yield return mes;
        }

        /// <summary>
        /// Вкладка "Метод"
        /// </summary>
        /// <returns></returns>
        public static ITabControl GetDefaultMethodEdit()
        {
            // Unlike the sample preparation tab, this one gets no device or visibility binding
            // here.
            MethodEdit me = new MethodEdit(null, false);
            BindingOperations.SetBinding(me, MethodEdit.TabNameProperty, GetTabNameBinding(Resources.ASControls_GetDefaultTabControls_Режим));
            BindingOperations.SetBinding(me, MethodEdit.MethodStorageProperty, MethodStorageBinding);

            return me;
        }

        /// <summary>
        /// Конфигурация
        /// </summary>
        /// <param name="ce">Конфигурация</param>
        /// <returns></returns>
        public static ConfigEdit ApplyConfigBinding(ConfigEdit ce)
        {
            // ApplyTabNameBinding always uses the configuration caption resource for the name.
            ApplyTabNameBinding(ce, ConfigEdit.TabNameProperty);
            BindingOperations.SetBinding(ce, ConfigEdit.ConfigProperty, ConfigBinding);

            return ce;
        }

        /// <summary>
        /// Конфигурация
        /// </summary>
        /// <param name="element"></param>
        /// <param name="property"></param>
        public static void ApplyConfigBindingEx(this UIElement element, DependencyProperty property)
        {
            // Lets any element, not only ConfigEdit, receive PeripheralDevice.Config on a property
            // of the caller's choice, provided its DataContext carries PeripheralDevice.
            BindingOperations.SetBinding(element, property, ConfigBinding);
        }

        /// <summary>
        /// Название вкладки
        /// </summary>
        /// <param name="source">Источник данных</param>
        /// <param name="property">Зависимое свойство</param>
        public static void ApplyTabNameBinding(this DependencyObject source, DependencyProperty property)
        {
            // The caption is fixed to the configuration resource whatever object or property is
            // passed.
            BindingOperations.SetBinding(source, property, GetTabNameBinding(Resources.ASControls_GetDefaultTabControls_Конфигурация));
        }
        
        /// <summary>
        /// Колонки
        /// </summary>
        /// <param name="id">Идентификатор устройства (режима)</param>
        /// <returns></returns>
        public static IEnumerable<IColumnControl> GetDefaultColumnControls(string id)
        {
            // Only one column is yielded, and its Id is derived from the argument: id "A" gives
            // "A_Method", and a null id gives "_Method".
            DefaultColumnControl mcol = new DefaultColumnControl()
            {
                Name = Resources.ASControls_GetDefaultColumnControls_Режим,
                Id = $"{id}_Method"
            };

            // The display cell is the method name text with a red rectangle layered above it in
            // the same grid cell.
            Grid grid = new Grid();
            TextBlock tb = new TextBlock();
            BindingOperations.SetBinding(tb, TextBlock.TextProperty, MethodNameBinding);
            grid.Children.Add(tb);
            Rectangle rect = new Rectangle
            {
                Fill = Brushes.Red
            };
            // ObjToVisibility shows the rectangle only while PeripheralSettings.Method is null, so
            // an unset method is marked red; having no set size, the rectangle stretches over the
            // cell.
            BindingOperations.SetBinding(rect, UIElement.VisibilityProperty, RedRectangleBinding);
            grid.Children.Add(rect);

            mcol.Control = grid;

            // The editing cell is a combo box listing the device's methods, each shown by its Name
            // through ComboboxItemTemplate.
            ComboBox cb = new ComboBox()
            {
                ItemTemplate = ASControls.ComboboxItemTemplate
            };
            BindingOperations.SetBinding(cb, ComboBox.ItemsSourceProperty, MethodsBinding);
            // WPF binds SelectedItem two-way by default, so picking an item writes it back to
            // PeripheralSettings.Method.
            BindingOperations.SetBinding(cb, ComboBox.SelectedItemProperty, SelectedItemBinding);

            mcol.EditingControl = cb;
            yield return mcol;
        }

        /// <summary>
        /// A new binding is built on each call rather than cached, because each one carries its own
        /// caption as ConverterParameter. For text "A" and plugin name "B", the name shown is "A:
        /// B".
        /// </summary>
        public static Binding GetTabNameBinding(string text)
        {
            Binding b = new Binding("PeripheralPlugin.Name");
            b.Converter = TabNameConverter.Instance;
            b.ConverterParameter = text;

            return b;
        }
        #endregion Методы

        #region Свойства

        /// <summary>
        /// Привязка для <see cref="MethodEdit.MethodStorage"/>
        /// </summary>
        public static Binding MethodStorageBinding
        {
            get
            {
                // The ?? stores the first created instance, and later reads return that same
                // object.
                return _methodStorageBinding ?? (_methodStorageBinding = new Binding("PeripheralDevice.MethodStorage"));
            }
        }

        /// <summary>
        /// Привязка для <see cref="MethodEdit.MethodStorage"/>
        /// </summary>
        public static Binding SamplePreparationStorageBinding
        {
            get
            {
                return _samplePreparationStorageBinding ?? (_samplePreparationStorageBinding = new Binding("PeripheralDevice.SamplePreparationStorage"));
            }
        }

        /// <summary>
        /// Привязка для <see cref="ConfigEdit.Config"/>
        /// </summary>
        public static Binding ConfigBinding
        {
            get
            {
                return _configBinding ?? (_configBinding = new Binding("PeripheralDevice.Config"));
            }
        }

        /// <summary>
        /// Привязка для свойства PeripheralDevice
        /// </summary>
        public static Binding DeviceBinding
        {
            get
            {
                return _deviceBinding ?? (_deviceBinding = new Binding("PeripheralDevice"));
            }
        }

        public static Binding SamplePreparationVisibilityBinding
        {
            get
            {
                // Used by the sample preparation tab; BoolToVisibility turns the configuration
                // flag into a Visibility.
                return _samplePreparationVisibilityBinding ?? (_samplePreparationVisibilityBinding = new Binding("PeripheralDevice.Config.ShowSamplePreparation") { Converter = BoolToVisibility.Instance });
            }
        }

        public static System.Windows.Data.Binding PeripheralDeviceBinding
        {
            get
            {
                return _peripheralDeviceBinding ?? (_peripheralDeviceBinding = new System.Windows.Data.Binding("PeripheralDevice"));
            }
        }

        public static System.Windows.Data.Binding MethodNameBinding
        {
            get
            {
                return _methodNameBinding ?? (_methodNameBinding = new System.Windows.Data.Binding("PeripheralSettings.Method.Name"));
            }
        }

        public static System.Windows.Data.Binding SamplePreparationNameBinding
        {
            get
            {
                return _samplePreparationNameBinding ?? (_samplePreparationNameBinding = new System.Windows.Data.Binding("PeripheralSettings.SamplePreparation.Name"));
            }
        }

        public static System.Windows.Data.Binding SelectedItemBinding
        {
            get
            {
                // PropertyChanged makes the source update as soon as the combo box selection
                // changes.
                return _selectedItemBinding ?? (_selectedItemBinding = new System.Windows.Data.Binding("PeripheralSettings.Method")
                {
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                });
            }
        }

        public static System.Windows.Data.Binding RedRectangleBinding
        {
            get
            {
                // Uses the same path as SelectedItemBinding, but through ObjToVisibility it yields
                // Visible only while no method is set.
                return _redRectangleBinding ?? (_redRectangleBinding = new System.Windows.Data.Binding("PeripheralSettings.Method")
                {
                    Converter = ObjToVisibility.Instance
                });
            }
        }

        public static System.Windows.Data.Binding SelectedSamplePreparationBinding
        {
            get
            {
                // Same update rule as SelectedItemBinding, applied to
                // PeripheralSettings.SamplePreparation.
                return _selectedSamplePreparationBinding ?? (_selectedSamplePreparationBinding = new System.Windows.Data.Binding("PeripheralSettings.SamplePreparation")
                {
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                });
            }
        }

        public static System.Windows.Data.Binding MethodsBinding
        {
            get
            {
                // Serves as the item source for the method combo box in GetDefaultColumnControls.
                return _methodsBinding ?? (_methodsBinding = new System.Windows.Data.Binding("PeripheralDevice.MethodStorage.Methods"));
            }
        }

        public static System.Windows.Data.Binding SamplePreparationBinding
        {
            get
            {
                return _samplePreparationBinding ?? (_samplePreparationBinding = new System.Windows.Data.Binding("PeripheralDevice.SamplePreparationStorage.Methods"));
            }
        }

        /// <summary>
        /// Шаблон ComboBoxItem
        /// </summary>
        public static DataTemplate ComboboxItemTemplate
        {
            get
            {
                // The template is built once on first read, then shared by every combo box that
                // uses it.
                return _comboboxItemTemplate ?? (_comboboxItemTemplate = CreateComboBoxItemTemplate());
            }
        }

        #endregion Свойства

        #region Закрытые методы

        /// <summary>
        /// Backing field for ComboboxItemTemplate; it stays null until the first read.
        /// </summary>
        private static DataTemplate _comboboxItemTemplate;

        /// <summary>
        /// Создание ItemTemplate для ComboBox
        /// </summary>
        /// <returns></returns>
        private static DataTemplate CreateComboBoxItemTemplate()
        {
            // Builds the template in code as a single TextBlock whose Text binds to the Name of
            // each item, so an item without Name shows empty text.
            DataTemplate dt = new DataTemplate();
            FrameworkElementFactory txtBlockTemplate = new FrameworkElementFactory(typeof(TextBlock));
            txtBlockTemplate.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Name"));
            dt.VisualTree = txtBlockTemplate;

            return dt;
        }

        #endregion Закрытые методы
    }
}
