/*
 * Provides a WPF editor for rows pairing a Time with an I_Cell value, stored in a Param's Assigned
 * value as a flat list of doubles, two per row. Unlike the other editors here, GeneratorParams
 * does not watch its own changes. The Param is updated only when StoreParam calls ToParam.
 * GetVisualValue shows only the first row's I_Cell.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    ///     Interaction logic for EluentGenerator.xaml
    /// </summary>
    public partial class EluentGenerator : UserControl, IExtEdit, IPluginMetadata
    {
        private const string ID = "EluentGenerator_ProgramManager.I_Cell";
        public static readonly DependencyProperty GeneratorParamsProperty = DependencyProperty.Register(
            "GeneratorParams", typeof (GeneratorParams), typeof (EluentGenerator), new PropertyMetadata(default(GeneratorParams)));

        internal GeneratorParams GeneratorParams
        {
            get { return (GeneratorParams) GetValue(GeneratorParamsProperty); }
            set { SetValue(GeneratorParamsProperty, value); }
        }

        public EluentGenerator()
        {
            InitializeComponent();
        }

        #region IExtEdit Members
        public string Id
        {
            get { return ID; }
        }
        public object GetEditor(Param contextParam, string version)
        {
            var cp = new GeneratorParams();
            // FromParam appends to the collection, so it is called once, on a newly created, empty
            // collection.
            cp.FromParam(contextParam);
            return new EluentGenerator
            {
                GeneratorParams = cp,
                DataContext = contextParam,
            };
        }

        public void StoreParam(object editor, Param param)
        {
            var region = editor as EluentGenerator;
            if (region == null)
                return;
            region.GeneratorParams.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            var cp = new GeneratorParams();
            cp.FromParam(param);
            // With no stored rows the cell shows nothing.
            if (cp.Count == 0)
                return null;
            var value = cp.First().I_Cell;
            // Falls back to "F2" when the Param has no format; stored [0, 1.5, 10, 2] displays as
            // "1.50".
            return value.ToString(param.Info.Format ?? "F2");
        }
        #endregion

        private void AddParam(object sender, EventArgs e)
        {
            GeneratorParams.Add(new GeneratorParam());
        }

        private void DeleteParam(object sender, EventArgs e)
        {
            // At least one row is kept; deletion always removes the last row.
            if (GeneratorParams.Count < 2)
            {
                return;
            }
            GeneratorParams.RemoveAt(GeneratorParams.Count - 1);
        }
    }

    class GeneratorParam : NotifyPropertyChanged
    {
        private double _time;
        private double _iCell;
        /// <summary>
        /// The property name passed to SetProperty comes from this public field, so the name raised
        /// in change notifications is whatever it holds at that moment.
        /// </summary>
        public string TimePropertyName = "Time";

        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, TimePropertyName); }
        }

        public string I_CellPropertyName = "I_Cell";

        public double I_Cell
        {
            get { return _iCell; }
            set { SetProperty(ref _iCell, value, I_CellPropertyName); }
        }
    }
    class GeneratorParams : ObservableCollection<GeneratorParam>
    {

        public void FromParam(Param param)
        {
            // Reads pairs; an odd count leaves the last row with I_Cell 0, so [0, 1.5, 10] gives
            // rows (0, 1.5) and (10, 0).
            var values = param.GetValues<double>(p => p.Assigned).ToArray();
            for (var i = 0; i < values.Length; i += 2)
            {
                Add(new GeneratorParam
                    {
                        Time = values[i],
                        I_Cell = values.Length > i +1 ? values[i+1]:0
                    });
            }
        }

        public void ToParam(Param param)
        {
            var values = new System.Collections.Generic.List<double>();
            foreach (var item in this)
            {
                values.Add(item.Time);
                values.Add(item.I_Cell);
            }
            // Replaces Assigned with a fresh list in row order: time, then I_Cell.
            param.Assigned = values;
        }
    }
}
