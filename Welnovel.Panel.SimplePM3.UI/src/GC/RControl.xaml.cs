/*
 * Plugin and editor for four calibration readings stored as one list of doubles. RControl acts as
 * the plugin: it creates a new control for each edit with a CoefParams built from the parameter,
 * and copies that back in StoreParam. CoefParams maps list positions 0 to 3 onto MeasuredAt0,
 * MeasuredAt10, MeasuredAt30 and MeasuredAt100 and raises change notifications for binding. Its
 * ToString provides the summary line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Interaction logic for RControl.xaml
    /// </summary>
    public partial class RControl : UserControl, IExtEdit, IPluginMetadata
    {
        // ReSharper disable once InconsistentNaming
        private const string PluginId = "R_CalibrKoef";

        /// <summary>
        /// Bound by the XAML; GetEditor sets it once for each control.
        /// </summary>
        public static readonly DependencyProperty CoefParamsProperty =
            DependencyProperty.Register("CoefParams", typeof(CoefParams), typeof(RControl),
                                        new PropertyMetadata(null));

        public RControl()
        {
            InitializeComponent();
        }

        internal CoefParams CoefParams
        {
            get { return (CoefParams)GetValue(CoefParamsProperty); }
            set { SetValue(CoefParamsProperty, value); }
        }

        #region IExtEdit Members

        string IPluginMetadata.Id
        {
            get { return PluginId; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            var editor = new RControl { DataContext = contextParam, CoefParams = new CoefParams(contextParam) };
            return editor;
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var view = editor as RControl;
            if (view == null) return;
            view.CoefParams.ToParam(param);
        }

        string IExtEdit.GetVisualValue(Param param)
        {
            // The summary is built from a fresh read of the parameter, so it reflects what is
            // stored and not unsaved edits.
            return new CoefParams(param).ToString();
        }

        #endregion
    }


    internal class CoefParams : NotifyPropertyChanged
    {

        private double _measuredAt0;
        private double _measuredAt10;
        private double _measuredAt30;
        private double _measuredAt100;
        private string _format;

        public CoefParams(Param param)
        {
            if (param == null) return;
            // Format is taken before the list check, so a parameter without a list still gives
            // four zeros with its format.
            Format = param.Info.Format;
            var list = param.Assigned as IEnumerable;
            if (list == null) return;
            // Only items that are boxed doubles count. Other items are dropped before positions
            // are assigned, which shifts later values forward.
            var values = list.OfType<double>().ToList();
            while (values.Count < 4) values.Add(0);
            MeasuredAt0 = values[0];
            MeasuredAt10 = values[1];
            MeasuredAt30 = values[2];
            MeasuredAt100 = values[3];
        }

        public void ToParam(Param param)
        {
            // Always writes exactly four values, in the order they are read.
            param.Assigned = new List<double> { MeasuredAt0, MeasuredAt10, MeasuredAt30, MeasuredAt100 };
        }

        public double MeasuredAt0
        {
            get { return _measuredAt0; }
            set { SetProperty(ref _measuredAt0, value, () => MeasuredAt0); }
        }

        public double MeasuredAt10
        {
            get { return _measuredAt10; }
            set { SetProperty(ref _measuredAt10, value, () => MeasuredAt10); }
        }

        public double MeasuredAt30
        {
            get { return _measuredAt30; }
            set { SetProperty(ref _measuredAt30, value, () => MeasuredAt30); }
        }

        public double MeasuredAt100
        {
            get { return _measuredAt100; }
            set { SetProperty(ref _measuredAt100, value, () => MeasuredAt100); }
        }

        /// <summary>
        /// Exposed for binding; ToString does not use it.
        /// </summary>
        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value, () => Format); }
        }


        public override string ToString()
        {
            // Uses a fixed one-decimal format in the current culture, for example "1.5 / 2.0 / 0.0
            // / 0.0" for the padded list above.
            return string.Format("{0:F1} / {1:F1} / {2:F1} / {3:F1}", MeasuredAt0, MeasuredAt10, MeasuredAt30,
                                  MeasuredAt100);
        }
    }
}
