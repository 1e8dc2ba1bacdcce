/*
 * Editor for the column settings of a DataGrid. Once DataGrid is assigned and the control loads,
 * Init collects each distinct ColumnHandler attached to the grid's columns, sorts them by Name and
 * wraps each one for binding. UnSubscribe detaches the wrappers, clears the list and re-attaches
 * Loaded, so the next load rebuilds the list. Three shared converters choose the format visibility
 * and the result-type and rounding lists offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;
using Welnovel.DataGridHelper;
using System.ComponentModel;

namespace Welnovel.Analytic31.UserControls.SetupControls.Table
{
	/// <summary>
	/// Логика взаимодействия для TableMasterDetail.xaml
	/// </summary>
	public partial class TableMasterDetail : UserControl, INotifyPropertyChanged, IAnalytic31ScrollableControl
	{
		public TableMasterDetail()
		{
			InitializeComponent();

			SubscribeToLoaded(true);
		}

		/// <summary>
		/// Removing first means that passing true always leaves exactly one Loaded subscription,
		/// however often it is called; false only removes it.
		/// </summary>
		void SubscribeToLoaded(bool flg)
		{
			Loaded -= TableMasterDetail_Loaded;

			if (!flg)
				return;

			Loaded += TableMasterDetail_Loaded;
		}

		//
		// DataGrid load = create columnhandlers
		//
		void TableMasterDetail_Loaded(object sender, RoutedEventArgs e)
		{
			// Waits until DataGrid is set before building; while it is null the handler
			// stays attached and retries on the next Loaded.
			if (DataGrid != null)
			{
				// Detached before Init runs. Init calls UnSubscribe, which re-attaches Loaded only
				// if wrappers from an earlier build existed.
				SubscribeToLoaded(false);
				Init();
			}
		}

		#region Init
		public void Init()
		{
			// Detaches earlier wrappers, so old handlers stop forwarding changes into wrappers
			// that are thrown away.
			UnSubscribe();

			DataGrid grid = DataGrid;

			List<ColumnHandler> columnHandlers = new List<ColumnHandler>();

			foreach (DataGridColumn col in grid.Columns)
			{
				ColumnHandler handler = ColumnHandlerProps.GetColumnHandler(col);
				// Several columns may share one handler; Contains keeps a single entry for it.
				if (handler != null)
				{
					if (!columnHandlers.Contains(handler))
						columnHandlers.Add(handler);
				}
			}

			// For example, handlers C and A found in that column order are listed as A, then C.
			// Assigning through the setter notifies bindings.
			ColumnHandlers = columnHandlers.OrderBy(a => a.Name).Select(a => new ColumnHandlerWrapper(a)).ToList();
		}
		#endregion

		#region ColumnHandlers
		/// <summary>
		/// Must be set before the control loads or before Init is called; changing it later does
		/// not rebuild the list on its own.
		/// </summary>
		public DataGrid DataGrid { get; set; }

		private List<ColumnHandlerWrapper> _columnHandlers;
		public List<ColumnHandlerWrapper> ColumnHandlers
		{
			get
			{
				return _columnHandlers;
			}
			private set
			{
				_columnHandlers = value;
				OnPropertyChanged("ColumnHandlers");
			}
		}
		#endregion

		//
		// Column properties
		//
		#region SelectedItem
		private ColumnHandlerWrapper _selectedItem;
		public ColumnHandlerWrapper SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				_selectedItem = value;
				OnPropertyChanged("SelectedItem");
			}
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged = delegate { };

		[System.ComponentModel.Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region IScrollableControl Members

		/// <summary>
		/// When nothing has been built yet it returns at once and Loaded is not re-attached.
		/// Otherwise it unhooks each wrapper, sets the list to null and re-attaches Loaded so the
		/// next load rebuilds it.
		/// </summary>
		public void UnSubscribe()
		{
			List<ColumnHandlerWrapper> handlers = ColumnHandlers;
			if (handlers == null)
				return;

			foreach (ColumnHandlerWrapper wrapper in handlers)
				wrapper.UnSubscribe();

			ColumnHandlers = null;

			SubscribeToLoaded(true);
		}
		#endregion
	}

	/// <summary>
	/// Passes each property straight through to one ColumnHandler and re-raises that handler's
	/// PropertyChanged under the same name until UnSubscribe is called.
	/// </summary>
	public class ColumnHandlerWrapper : BasePropertyChanged
	{
		private readonly ColumnHandler _columnHandler;

		public ColumnHandlerWrapper(ColumnHandler columnHandler)
		{
			_columnHandler = columnHandler;
			_columnHandler.PropertyChanged += _columnHandler_PropertyChanged;
		}

		public void UnSubscribe()
		{
			_columnHandler.PropertyChanged -= _columnHandler_PropertyChanged;
		}

		void _columnHandler_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(e.PropertyName);
		}

		public string Name
		{
			get
			{
				return _columnHandler.Name;
			}
		}

		public string UserName
		{
			get
			{
				return _columnHandler.UserName;
			}
			set
			{
				_columnHandler.UserName = value;
			}
		}

		public bool CanChangeName
		{
			get
			{
				return _columnHandler.CanChangeName;
			}
		}

		public bool IsVisible
		{
			get
			{
				return _columnHandler.IsVisible;
			}
			set
			{
				_columnHandler.IsVisible = value;
			}
		}

		public bool IsPermanent
		{
			get
			{
				return _columnHandler.IsPermanent;
			}
			set
			{
				_columnHandler.IsPermanent = value;
			}
		}

		public bool ContainsNumbers
		{
			get
			{
				return _columnHandler.ContainsNumbers;
			}
		}

		public DataGridResultType ResultType
		{
			get
			{
				return _columnHandler.ResultType;
			}
			set
			{
				_columnHandler.ResultType = value;
			}
		}

		/// <summary>
		/// A negative DecimalPlaces means no rounding. Setting true stores -1, and setting false
		/// stores 3, so 5 places become 3 after true then false. Without a Format the getter
		/// returns false and the setter does nothing.
		/// </summary>
		public bool NoRound
		{
			get
			{
				DigitFormat format = _columnHandler.Format;
				return format != null && format.DecimalPlaces < 0;
			}
			set
			{
				if (_columnHandler.Format == null)
					return;

				_columnHandler.Format.DecimalPlaces = value ? -1 : 3;
				OnPropertyChanged("NoRound");
			}
		}

		public DigitFormat Format
		{
			get
			{
				return _columnHandler.Format;
			}
		}

		public bool FixedFormat
		{
			get
			{
				return _columnHandler.FixedFormat;
			}
			set
			{
				_columnHandler.FixedFormat = value;
			}
		}
	}

	public class FormatVisibilityConverter : MultiValueConverter
	{
		private static FormatVisibilityConverter _instance;

		public static FormatVisibilityConverter Instance
		{
			get
			{
				return _instance ?? (_instance = new FormatVisibilityConverter());
			}
		}

		/// <summary>
		/// Visible only when the bool in values[0] is false and values[1] is not null; for example
		/// (false, x) gives Visible, while (true, x) or (false, null) gives Collapsed.
		/// </summary>
		public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!MakeStandartCheck(values))
				return Visibility.Collapsed;

			var isFixedVisible = (bool)values[0];
			if (isFixedVisible)
				return Visibility.Collapsed;

			return values[1] != null ? Visibility.Visible : Visibility.Collapsed;
		}
	}

	public class ResultTypeConverter : ValueConverter
	{
		private static ResultTypeConverter _instance;

		/// <summary>
		/// Filled once per instance in enum order; the simple list keeps only the values for which
		/// IsSimpleResultType is true.
		/// </summary>
		List<DataGridResultType> _allResults = new List<DataGridResultType>(), _simpleResults = new List<DataGridResultType>();

		public ResultTypeConverter()
		{
			foreach (DataGridResultType t in Enum.GetValues(typeof(DataGridResultType)))
			{
				_allResults.Add(t);
				if (t.IsSimpleResultType())
					_simpleResults.Add(t);
			}
		}

		public static ResultTypeConverter Instance
		{
			get
			{
				return _instance ?? (_instance = new ResultTypeConverter());
			}
		}

		/// <summary>
		/// The value must be a bool, or the cast throws: false offers only simple types, true
		/// offers all of them.
		/// </summary>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!(bool)value)
				return _simpleResults;
			return _allResults;
		}
	}

	public class RoundWayConverter : ValueConverter
	{
		/// <summary>
		/// The same arrays are returned to every binding; WithError adds ErrorRound after the two
		/// simple ways.
		/// </summary>
		private RoundWayType[] WithError = new[] { RoundWayType.DigitsAfterComma, RoundWayType.SignDigits, RoundWayType.ErrorRound };
		private RoundWayType[] Simple = new[] { RoundWayType.DigitsAfterComma, RoundWayType.SignDigits };

		private static RoundWayConverter _instance;

		public static RoundWayConverter Instance
		{
			get
			{
				return _instance ?? (_instance = new RoundWayConverter());
			}
		}

		/// <summary>
		/// The bound value must be a bool; ErrorRound is offered only when it is true.
		/// </summary>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (!(bool)value)
			{
				return Simple;
			}

			return WithError;
		}
	}
}
