/*
 * Edits a temperature program as rows of time and temperature. TemperatureParams reads pairs from
 * the param's Assigned, takes column names, format and range from the param's info, and writes all
 * pairs back when any row property changes. Adding or removing rows only updates subscriptions, so
 * the param is rewritten on the next property change of any row. The control keeps at least one
 * row when deleting.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
	/// <summary>
	///     TemperatureControl.xaml
	/// </summary>
	public partial class TemperatureControl
	{
		public static readonly DependencyProperty TemperatureParamsProperty = DependencyProperty.Register("TemperatureParams", typeof(TemperatureParams), typeof(TemperatureControl), new PropertyMetadata(null));

		public TemperatureControl()
		{
			InitializeComponent();
		}

		public TemperatureParams TemperatureParams
		{
			get
			{
				return (TemperatureParams)GetValue(TemperatureParamsProperty);
			}
			set
			{
				SetValue(TemperatureParamsProperty, value);
			}
		}

		private void AddParam(object sender, EventArgs e)
		{
			// New rows get Min and Max of 0 and no Format, unlike loaded rows, which take range
			// and format from the param info.
			TemperatureParams.Add(new TemperatureParam());
		}

		private void DeleteParam(object sender, EventArgs e)
		{
			// Keeps at least one row; with one or no rows the delete does nothing.
			if (TemperatureParams.Count < 2)
			{
				return;
			}
			TemperatureParams.RemoveAt(TemperatureParams.Count - 1);
		}
	}

	public sealed class TemperatureParams : System.Collections.ObjectModel.ObservableCollection<TemperatureParam>
	{
		private readonly Param _param;

		public string TimeName { get; private set; }

		public string ValueName { get; private set; }

		public object Format { get; private set; }

		/// <summary>
		/// With a null param the collection stays empty and unbound. If the info is not a ProgInfo,
		/// only Format is set and no rows are loaded, even when Assigned has values.
		/// </summary>
		public TemperatureParams(Param param)
		{
			if (param == null)
			{
				return;
			}
			_param = param;
			Format = param.Info.Format;
			var info = param.Info as ProgInfo;
			if (info == null)
			{
				return;
			}
			// Names are taken only when there are at least two; otherwise both stay null.
			if (info.Names.Count > 1)
			{
				TimeName = info.Names[0];
				ValueName = info.Names[1];
			}
			if (!(param.Assigned is System.Collections.IEnumerable assigned))
			{
				return;
			}

			// OfType keeps only values already boxed as double; ints or strings are skipped, not
			// converted.
			var prog = assigned.OfType<double>().ToArray();

			// An odd count leaves the last row with Temperature 0. Example: 5 values give 3 rows,
			// the third with only a time.
			for (var i = 0; i < prog.Length; i += 2)
			{
				var item = new TemperatureParam
				{
					Time = prog[i],
					Format = param.Info.Format,
					Min = info?.Range == null ? double.MinValue : info.Range.Minimum,
					Max = info?.Range == null ? double.MaxValue : info.Range.Maximum
				};
				if (prog.Length > i + 1)
				{
					item.Temperature = prog[i + 1];
				}
				// Rows loaded here are subscribed one by one because the collection handler is
				// attached only after the loop.
				item.PropertyChanged += ParamPropertyChanged;
				Add(item);
			}

			CollectionChanged += SelfCollectionChanged;
		}

		private void SelfCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (var item in e.OldItems.OfType<TemperatureParam>())
				{
					item.PropertyChanged -= ParamPropertyChanged;
				}
			}
			if (e.NewItems != null)
			{
				foreach (TemperatureParam item in e.NewItems.OfType<TemperatureParam>())
				{
					item.PropertyChanged += ParamPropertyChanged;
				}
			}
		}

		private void ParamPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			ToParam(_param);
		}

		/// <summary>
		/// Writes pairs in row order; Min, Max and Format are not stored.
		/// </summary>
		public void ToParam(Param param)
		{
			var newassigned = new System.Collections.Generic.List<double>();
			foreach (var item in this)
			{
				newassigned.Add(item.Time);
				newassigned.Add(item.Temperature);
			}
			param.Assigned = newassigned;
		}
	}

	public class TemperatureParam : NotifyPropertyChanged
	{
		private double _time;

		private double _temperature;

		public const string MinPropertyName = "Min";

		private double _min;

		public const string MaxPropertyName = "Max";

		private double _max;

		public double Time
		{
			get
			{
				return _time;
			}
			set
			{
				SetProperty(ref _time, value);
			}
		}

		public double Temperature
		{
			get
			{
				return _temperature;
			}
			set
			{
				SetProperty(ref _temperature, value);
			}
		}

		public double Min
		{
			get
			{
				return _min;
			}
			set
			{
				SetProperty(ref _min, value, MinPropertyName);
			}
		}

		public double Max
		{
			get
			{
				return _max;
			}
			set
			{
				SetProperty(ref _max, value, MaxPropertyName);
			}
		}

		public string Format { get; set; }
	}
}
