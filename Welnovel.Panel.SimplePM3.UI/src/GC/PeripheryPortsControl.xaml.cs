/*
 * Plugin and editor for a list of peripheral port types. The plugin instance creates a fresh
 * control in GetEditor and attaches a PortParams built from the parameter; StoreParam copies that
 * set back. PortParams turns each stored number into a PeripheryType row named by its 1-based
 * position, and writes the types back as ints in the same order.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.SimplePM3.UI.Properties;
using Welnovel.Panel.UI.ExtControls.Common;
using System.Collections.Generic;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Interaction logic for PeripheryPortsControl.xaml
    /// </summary>
    public partial class PeripheryPortsControl : UserControl, IExtEdit, IPluginMetadata
    {
        private const string ID = "C_AuxDev";

        /// <summary>
        /// Internal to match PortParams; holds the rows that the XAML binds to.
        /// </summary>
        internal static readonly DependencyProperty PortParamsProperty =
            DependencyProperty.Register("PortParams", typeof(PortParams), typeof(PeripheryPortsControl),
                                        new PropertyMetadata(null));

        public PeripheryPortsControl()
        {
            InitializeComponent();
        }

        internal PortParams PortParams
        {
            get { return (PortParams)GetValue(PortParamsProperty); }
            set { SetValue(PortParamsProperty, value); }
        }

        #region IPluginMetadata Members

        string IPluginMetadata.Id
        {
            get { return ID; }
        }

        #endregion

        #region IExtEdit Members

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            var editor = new PeripheryPortsControl { DataContext = contextParam, PortParams = new PortParams(contextParam) };
            return editor;
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var view = editor as PeripheryPortsControl;
            if (view == null || view.PortParams == null) return;
            view.PortParams.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            // Returns null, so this parameter gets no summary text.
            return null;
        }

        #endregion
    }

    class PortParam : NotifyPropertyChanged
    {

        private PeripheryType _type;
        /// <summary>
        /// A plain property without change notification; it is set once when the row is built.
        /// </summary>
        public string Name { get; set; }

        public PeripheryType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, () => Type); }
        }
    }
    class PortParams : ObservableCollection<PortParam>
    {
        public PortParams(Param param)
        {
            if (param == null) return;
            if (param.Assigned == null) return;
            // Anything that is not a list, such as a single value, leaves the set empty.
            var list = param.Assigned as IEnumerable;
            if (list == null) return;

            var index = 1;
            // Each item goes through Convert.ToInt32 before the cast, so any convertible numeric
            // form is accepted. A number with no named PeripheryType member is kept as it is.
            foreach (var type in list.OfType<object>().Select(o => (PeripheryType)Convert.ToInt32(o)))
            {
                // Names are the resource prefix plus the position, counted from 1, so the third
                // port gets the prefix followed by 3.
                Add(new PortParam { Name = Resources.PeripheryPortsControl_AD + (index++), Type = type });
            }

        }
        public void ToParam(Param param)
        {
            // Writes a List<int> in row order, which keeps the port count and order.
            param.Assigned = this.Select(p => (int)p.Type).ToList();
        }
    }
}
