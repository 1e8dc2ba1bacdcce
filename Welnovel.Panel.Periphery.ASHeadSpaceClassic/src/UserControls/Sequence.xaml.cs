/*
 * Code-behind for the sequence table control. It colours analysis time and sample volume cells red
 * when they exceed the current method's analysis interval or syringe volume, binds those columns'
 * MaxDouble to the same limits, and makes the grid read-only while IsExecuted is true. The model
 * arrives through SetModel or Model. The control listens to it and shows its title in the error
 * brush while any vial is out of range. MultiConverter compares a sample value with a method limit
 * to pick the cell colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Media;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui.UserControls;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpaceClassic.UserControls
{
	public partial class Sequence : UserControl, INotifyPropertyChanged, IControl
	{
		#region Properties and ctor

		private HSCModel _model;
		public Sequence()
		{
			InitializeComponent();
			// Either column may be absent, so its bindings are attached only when it is found.
			var redColumn = seq.PermanentColumns.FirstOrDefault(a => a.ColumnType == ColumnType.AnalysisTime);
			// One converter instance serves both columns; it keeps no state between calls.
			var converter = new MultiConverter();
			if (redColumn != null)
			{
				var multiBinding = new MultiBinding { Converter = converter };
				multiBinding.Bindings.Add(new Binding("SampleInfo.AnalysisTime"));
				// Source is this control, so the path is resolved through Model and updates when
				// Model changes.
				multiBinding.Bindings.Add(new Binding("Model.Method.Parameters.AnalyseInterval.Value") { Source = this });
				redColumn.ForegroundBinding = multiBinding;
				redColumn.MinDouble = 0.017;
				BindingOperations.SetBinding(redColumn, Welnovel.Controls.Common.DataGridUniversalColumn.MaxDoubleProperty, new Binding("Model.Method.Parameters.AnalyseInterval.Value") { Source = this });
			}

            var redVolumeColumn = seq.PermanentColumns.FirstOrDefault(a => a.ColumnType == ColumnType.SampleVolume);
            if (redVolumeColumn != null)
            {
                var multiBinding = new MultiBinding { Converter = converter };
                multiBinding.Bindings.Add(new Binding("SampleInfo.SampleVolume"));
                multiBinding.Bindings.Add(new Binding("Model.Method.SyringeParam.SyringeVolume.Value") { Source = this });
                redVolumeColumn.ForegroundBinding = multiBinding;
                BindingOperations.SetBinding(redVolumeColumn, Welnovel.Controls.Common.DataGridUniversalColumn.MaxDoubleProperty, new Binding("Model.Method.SyringeParam.SyringeVolume.Value") { Source = this });
            }

            // OneWay from IsExecuted into the grid's IsReadOnly.
            var isExExecutedBinding = new Binding("IsExecuted") { Source = this, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            seq.SequenceDataGrid.SetBinding(DataGrid.IsReadOnlyProperty, isExExecutedBinding);

		}

		public HSCModel Model
		{
			get { return _model; }
			set
			{
				// Unsubscribing from the previous model first stops it from repainting this title
				// after the swap.
				Subscribe(false);
				_model = value;
				Subscribe(true);
				// Raising Model refreshes every binding whose path starts at Model; the title
				// colour may differ for the new model.
				OnPropertyChanged("Model");
				OnPropertyChanged("TitleForeground");
			}
		}

		private void Subscribe(bool flg)
		{
			// Removing first means repeated Subscribe(true) calls still leave one handler, and
			// Subscribe(false) only removes it.
			if (_model == null) return;
			_model.PropertyChanged -= _model_PropertyChanged;
			if (flg) _model.PropertyChanged += _model_PropertyChanged;
		}

		void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the vial error state affects the title colour.
			if (e.PropertyName == "HaveVialError") OnPropertyChanged("TitleForeground");
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region IControl Members

		public IEnumerable<IPluginCommand> Commands
		{
			get { return null; }
		}

		public FrameworkElement Control
		{
			get { return this; }
		}

		public string Title
		{
			get { return "Анализы"; }
		}

		public Brush TitleForeground
		{
			get 
			{
				if (Model != null)
				{
					if (Model.HaveVialError)
						return ASStatic.ErrorForeground;
				}
				return ASStatic.NormalForeground;
			}
		}

		public bool IsActive { get; set; }

		public void Inform(ControlEvent ev) { }

		public void SetModel<T>(ASBaseModel<T> model) where T : ASStage
		{
			// A model of any other type leaves Model null, so the title stays in the normal
			// colour.
			Model = model as HSCModel;
		}

		private bool _isExecuted;

		public bool IsExecuted
		{
			get { return _isExecuted; }
			set
			{
				_isExecuted = value;
				OnPropertyChanged("IsExecuted");
			}
		}


		public void ChromConfigChanged()
		{

		}

		#endregion

	}

	public class MultiConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values == null)
				return Binding.DoNothing;

			// Unset values appear while a source path cannot be resolved, e.g. before Model is
			// set; the cell then keeps its current colour.
			if (values.Any(a => a == DependencyProperty.UnsetValue))
				return Binding.DoNothing;

			// Both values are unboxed as double, so each source must be a boxed double; e.g. 12
			// against 10 gives Red, while 10 against 10 stays Normal.
			var sampleAnaliseTime = (double)values[0];
			var methodAnalyseInterval = (double)values[1];

			if (sampleAnaliseTime > methodAnalyseInterval)
				return Red;
			return Normal;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Static brushes are shared by every cell the converter colours.
		/// </summary>
		public static Brush Normal = new SolidColorBrush(Colors.Black);
		public static Brush Red = new SolidColorBrush(Colors.Red);
	}
}
