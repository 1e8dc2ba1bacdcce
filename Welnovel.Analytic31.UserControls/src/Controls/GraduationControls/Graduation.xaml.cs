/*
 * Shows the calibration (graduation) points, statistics and one chosen "favorite" statistic for
 * the peak held in SelectedPeak. SelectedPeak is bound one way to the data context view's
 * SelectedPeak. A peak change, a change in the chromatogram collection or a "Purpose" property
 * change each calls UpdateGraduations. That call goes through _asyncRuner to SyncUpdateGraduation,
 * which reloads the points, rewires their redraw handlers, rebuilds StatItems and refreshes the
 * favorite text. The favorite statistic is picked from a context menu and kept in ProjectStorage.
 * Table selection feeds graduationEdit.SelectedChromatograms, and a double-click opens the row's
 * chromatogram through OpenCacheChrom.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls;
using Welnovel.Analytic31.UserControls.Controls.SubControls;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Welnovel.Controls.Common.DigitControls;
using MenuItem = System.Windows.Controls.MenuItem;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls
{
	/// <summary>
	///     Логика взаимодействия для Graduation.xaml
	/// </summary>
	public partial class Graduation : INotifyPropertyChanged, IAnalytic31ViewControl
	{
		/// <summary>
		/// Built in the constructor with SyncUpdateGraduation as its callback; every refresh
		/// request goes through it rather than calling the update directly.
		/// </summary>
		private readonly AsyncRuner _asyncRuner;
		private FavoriteTextType _favoriteTextType;
		/// <summary>
		/// These strings are both binding paths in the constructor and the names raised by
		/// UpdateFavoriteText, so they must match the FavoriteText and FavoriteTextToolTip property
		/// names.
		/// </summary>
		public const string FavoriteTextStr = "FavoriteText";
		public const string FavoriteTextToolTipStr = "FavoriteTextToolTip";

		/// <summary>
		/// Both are bound to the DataContext when it changes; their events are subscribed once, in
		/// the constructor.
		/// </summary>
		private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
		private readonly ChromatogramsBind _chromatogramsBind = new ChromatogramsBind();

		/// <summary>
		///     Зависимое свойство <see cref="SelectedPeakProperty" />
		/// </summary>
		[Localizable(false)]
		public static readonly DependencyProperty SelectedPeakProperty = DependencyProperty.Register("SelectedPeak",
			typeof (Peak), typeof (Graduation),
			new PropertyMetadata(null, OnSelectedPeakChanged));

		/// <summary>
		/// Kept so the next rebuild can unsubscribe PointPeakPropertyChanged from the previous
		/// points' peaks.
		/// </summary>
		private PeakTuple[] _graduationPoints;

		/// <summary>
		/// The .NET general format with five significant digits, used for the double statistics;
		/// for example 0.123456 gives "0.12346".
		/// </summary>
		private const string Format = "G5";

		private StatItem[] _statItems;

		public Graduation()
		{
			InitializeComponent();
			// Must run before SetDataGridProps below, because the menu item takes the
			// OpenCacheChrom value at that moment.
			CreateCommands();
			_asyncRuner = new AsyncRuner(SyncUpdateGraduation, true, 100L);

			// The setter casts the stored value back and goes through the FavoriteTextType
			// property, so a restored value also refreshes the text and tooltip.
			ProjectStorage.Register("Analytic31GraduationFavoriteTextType",
				() => FavoriteTextType, a => FavoriteTextType = (FavoriteTextType) a);
			
			// Source is this control rather than the DataContext, so the text block follows this
			// control's PropertyChanged notifications.
			tbFavorite.SetBinding(HyperlinkTextBlock.TextProperty, new Binding(FavoriteTextStr) {Source = this});
			tbFavorite.SetBinding(ToolTipProperty, new Binding(FavoriteTextToolTipStr) {Source = this});

			peakTupleTable.SetDataGridProps("#GraduationTable", Properties.Resources.Graduation_Graduation_Градуировка)
				.SetAdditionMenuItems(
				new CommandWithParam(OpenCacheChrom, null,
				new Func<string>(
					() =>
						{
							// Evaluated each time the header is requested. With chromatogram
							// number 3 selected, the header is the command text, the resource
							// suffix and "3"; with nothing selected, only the command text.
							var originalText = OpenCacheChrom.Text;

							var chromatogram = peakTupleTable.SelectedChromatogram;

							return chromatogram != null
								? originalText + Properties.Resources.Graduation_Graduation_Chrom + chromatogram.Number.ToString(
									CultureInfo.InvariantCulture)
								: originalText;
						})),
				new CommandWithParam(Analytic31CommandType.ExportForEdit,
					new Func<List<Chromatogram.Model.Chromatogram>>(() => graduationEdit.SelectedChromatograms)),
				new Func<Separator>(() => new Separator()));
			
			// These peak columns are hidden for good in this table.
			peakTupleTable.PermanentHideColumns("Peak.Name", "Peak.Calculation.Area", "Peak.Calculation.Height",
				"Peak.Calculation.AccuracyPercent", "Peak.Calculation.Concentration");

			_chromatogramsBind.ChromatogramsCollectionBind.CollectionChanged += CollectionBindCollectionChanged;
			_chromatogramBind.BindPropertyChanged += ChromatogramBindBindPropertyChanged;
		}

		/// <summary>
		/// Gives the long description used in tooltips and in the StatItems rows; an enum value not
		/// listed here gives "UNKNOWN".
		/// </summary>
		private string GetFullText(FavoriteTextType type)
		{
			switch (type)
			{
				case FavoriteTextType.Freedom:
					return Properties.Resources.Graduation_GetFullText_Число_степеней_свободы_функции__ν_;
				case FavoriteTextType.Determination:
					return Properties.Resources.Graduation_GetFullText_Коэффициент_детерминации;
				case FavoriteTextType.StandardDeviation:
					return Properties.Resources.Graduation_GetFullText_Cреднеквадратическое_отклонение__;

				case FavoriteTextType.ResidualStandardDeviation:
					return Properties.Resources.Graduation_GetFullText_Остаточное_среднеквадратическое_отклонение__;

				case FavoriteTextType.RelativeStandardDeviation:
					return Properties.Resources.Graduation_GetFullText_Относительное_среднеквадратическое_отклонение__;

				case FavoriteTextType.Correlation:
					return Properties.Resources.Graduation_GetFullText_Коэффициент_кореляции_Пирсона;
				case FavoriteTextType.Degree:
					return Properties.Resources.Graduation_GetFullText_Рекомендуемая_степень_полинома__D_;
				case FavoriteTextType.DeltaK1:
					return Properties.Resources.Graduation_GetFullText__Kмакс_Kмин__Kср___;
				default:
					return "UNKNOWN";
			}
		}

		/// <summary>
		/// Builds a new menu on every click, with one item per FavoriteTextType value. The current
		/// type is checked, and each label comes from GetFavoriteText, so every item shows its
		/// current value.
		/// </summary>
		private void TextBlockPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			var items = new List<MenuItem>();

			foreach (FavoriteTextType enumValue in Enum.GetValues(typeof (FavoriteTextType)))
			{
				var textBlock = UserControlClasses.CreateTextBlock(GetFavoriteText(enumValue),
					ControlType.MenuItem);

				textBlock.ToolTip = GetFullText(enumValue);

				var menuItem = new MenuItem
					{
						Header = textBlock,
						IsChecked = enumValue == FavoriteTextType
					};

				// The foreach variable is a fresh variable on each iteration, so each handler sets
				// its own enum value.
				menuItem.Click += (o, args) => FavoriteTextType = enumValue;

				items.Add(menuItem);
			}

			var menu = UserControlClasses.CreateContextMenu(null,
				items.ToArray());

			((FrameworkElement) sender).ContextMenu = menu;

			menu.IsOpen = true;
		}

		/// <summary>
		/// Produces text such as "Peak1,  &lt;type&gt; = 0.99876 ". The generic component label
		/// replaces the name when no peak is selected, and GetParam supplies the value.
		/// </summary>
		public string GetFavoriteText(FavoriteTextType type)
		{
			var peak = SelectedPeak;

			string peakName = peak == null ? Properties.Resources.Graduation_GetFavoriteText_Компонент : peak.Name;

			return
				string.Format("{0},  {1} = {2} ", peakName,
					Enums.ConvertToString(type), GetParam(type));
		}

		public FavoriteTextType FavoriteTextType
		{
			get { return _favoriteTextType; }
			// Raises the notifications even when the value is unchanged.
			set
			{
				_favoriteTextType = value;
				UpdateFavoriteText();
				OnPropertyChanged("FavoriteTextType");
			}
		}

		public string FavoriteText
		{
			// Recomputed on every read, so callers must raise FavoriteTextStr whenever the peak or
			// its statistics change.
			get { return GetFavoriteText(FavoriteTextType); }
		}

		public string FavoriteTextToolTip
		{
			get
			{
				var stringBuilder = new StringBuilder();

				stringBuilder.AppendLine(GetFullText(FavoriteTextType));
				stringBuilder.AppendLine();
				stringBuilder.Append(Properties.Resources.Graduation_FavoriteTextToolTip_нажмите_для_выбора_параметра___);

				return stringBuilder.ToString();
			}
		}

		private void UpdateFavoriteText()
		{
			OnPropertyChanged(FavoriteTextStr);
			OnPropertyChanged(FavoriteTextToolTipStr);
		}

		private void CollectionBindCollectionChanged(object sender, EventArgs e)
		{
			StaticLog.LogDebug("CollectionBindCollectionChanged");
			UpdateGraduations();
		}

		private void ChromatogramBindBindPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a "Purpose" change on the bound chromatogram triggers a rebuild.
			if (e.PropertyName == "Purpose")
			{
				StaticLog.LogDebug("ChromatogramBindBindPropertyChanged");
				UpdateGraduations();
			}
		}
		
		/// <summary>
		/// Handlers receive this control and the current SelectedPeak, which may be null.
		/// </summary>
		public event PeakChanged OnComponentChanged;
		

		/// <summary>
		/// The static dependency-property callback forwards to the instance.
		/// </summary>
		private static void OnSelectedPeakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((Graduation) d).SelectedPeakChanged();
		}

		public Peak SelectedPeak
		{
			get { return (Peak) GetValue(SelectedPeakProperty); }
			set
			{
				SetValue(SelectedPeakProperty, value);
			}
		}

		public PeakTuple[] GraduationPoints
		{
			get { return _graduationPoints; }
			set
			{
				_graduationPoints = value;
				OnPropertyChanged("GraduationPoints");
			}
		}

		private void CallComponentChanged()
		{
			PeakChanged handler = OnComponentChanged;

			if (handler != null)
			{
				handler(this, SelectedPeak);
			}
		}

		private void SelectedPeakChanged()
		{
			StaticLog.LogDebug("SelectedPeakChanged");

			// Listeners are told about the new peak first; the points and statistics are refreshed
			// after that.
			CallComponentChanged();

			StaticLog.LogDebug("SelectedPeakChanged UpdateGraduations");

			UpdateGraduations();
		}

		private void OnCacheValidChanged()
		{
			StaticLog.LogDebug("OnCacheValidChanged");
			
			UpdateGraduations();
		}


		/// <summary>
		/// Runs as the _asyncRuner callback and ignores its argument. Any exception is logged and
		/// not rethrown, so a failed rebuild leaves the last published state in place.
		/// </summary>
		private void SyncUpdateGraduation(object value)
		{
			try
			{
				StaticLog.LogDebug("UpdateGraduations");

				var graduation = SelectedPeak.GetGraduation();

				StaticLog.LogDebug("UpdateGraduations {0}",
					graduation == null ? "Пусто" : string.Format("Array={0}", graduation.Length));

				// Detaching from the old points first means peaks that are no longer plotted stop
				// triggering redraws.
				if (_graduationPoints != null)
				{
					foreach (var oldPoint in _graduationPoints)
					{
						if (oldPoint.Peak != null)
						{
							oldPoint.Peak.PropertyChanged -= PointPeakPropertyChanged;
						}
					}
				}

				// May be null when the peak has no graduation; listeners are still notified.
				GraduationPoints = graduation;

				if (graduation != null)
				{
					foreach (var point in GraduationPoints)
					{
						var peak = point.Peak;

						if (peak != null)
						{
							// Handlers of the previous points are removed above, and removing
							// before adding keeps a single redraw handler per peak.
							peak.PropertyChanged -= PointPeakPropertyChanged;
							peak.PropertyChanged += PointPeakPropertyChanged;
						}
					}
				}

				// StatItems is rebuilt before the favorite text is refreshed; both read
				// SelectedPeak.
				UpdateStat();

				UpdateFavoriteText();
			}
			catch (Exception exception)
			{
				StaticLog.Log(exception, false);
			}
		}

		private void PointPeakPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// Only a change to a point's rejection flag redraws the graph.
			if (args.PropertyName == "IsReject")
			{
				graduationGraph.Redraw();
			}
		}

		private void UpdateGraduations()
		{
			// Every refresh path ends here.
			_asyncRuner.AsyncExecute(null);
		}

		private string GetParam(FavoriteTextType type)
		{
			var peak = SelectedPeak;

			// With no peak, a calibration function that does not implement ICalibrationStatistics,
			// or null statistics, the result is StringConst.Nan.
			if (peak == null)
			{
				return StringConst.Nan;
			}

			var statistics = peak.CalibrationFunc as ICalibrationStatistics;

			if (statistics == null || statistics.Statistics == null)
			{
				return StringConst.Nan;
			}

			return GetParam(statistics.Statistics, type);
		}

		/// <summary>
		/// Starts from NaN, so a null statistics object or an unlisted type is formatted as NaN.
		/// Freedom and Degree return their own text; the other values go through
		/// DoubleValidationConverter with the G5 format.
		/// </summary>
		private string GetParam(CalibrationStatistics statistics, FavoriteTextType type)
		{
			double result = double.NaN;

			if (statistics != null)
			{
				switch (type)
				{
					case FavoriteTextType.Freedom:
						return statistics.Freedom.ToString(CultureInfo.InvariantCulture);
					case FavoriteTextType.Determination:
						result = statistics.Determination;
						break;
					case FavoriteTextType.StandardDeviation:
						result = statistics.StandardDeviation;
						break;
					case FavoriteTextType.ResidualStandardDeviation:
						result = statistics.ResidualStandardDeviation;
						break;
					case FavoriteTextType.RelativeStandardDeviation:
						result = statistics.RelativeStandardDeviation;
						break;
					case FavoriteTextType.Correlation:
						// A correlation equal to zero within double.Epsilon is shown as "-"
						// instead of a number.
						if (Utils.IsSame(statistics.Correlation, 0, double.Epsilon))
						{
							return "-";
						}
						result = statistics.Correlation;
						break;
					case FavoriteTextType.Degree:
						return statistics.ToString("Degree");
					case FavoriteTextType.DeltaK1:
						result = statistics.RelativeDeltaK1;
						break;
				}
			}

			return DoubleValidationConverter.ToString(result, Format);
		}

		/// <summary>
		/// The finally block always publishes the list. No peak gives an empty table, and no
		/// statistics gives only the name row. Otherwise there is the name row, one row per
		/// FavoriteTextType value and a weight row.
		/// </summary>
		private void UpdateStat()
		{
			var statItems = new List<StatItem>();

			try
			{
				var peak = SelectedPeak;

				if (peak == null)
				{
					return;
				}

				statItems.Add(new StatItem(Properties.Resources.Graduation_UpdateStat_Название__, peak.Name));

				var statistics = peak.CalibrationFunc as ICalibrationStatistics;

				if (statistics == null)
				{
					return;
				}

				if (statistics.Statistics == null)
				{
					return;
				}

				foreach (FavoriteTextType type in Enum.GetValues(typeof (FavoriteTextType)))
				{
					statItems.Add(new StatItem(GetFullText(type), GetParam(type)));
				}

				statItems.Add(new StatItem(Properties.Resources.Graduation_UpdateStat_Стат__вес, Enums.ConvertToString(peak.Weight)));
			}
			catch (Exception exception)
			{
				StaticLog.Log(exception, false);
			}
			finally
			{
				StatItems = statItems.ToArray();
			}
		}

		public StatItem[] StatItems
		{
			get { return _statItems; }
			set
			{
				_statItems = value;
				OnPropertyChanged("StatItems");
			}
		}

		private void ClearBinding()
		{
			StaticLog.LogDebug("Graduation ClearBinding");
			// Removes the binding so SelectedPeak no longer follows the previous view.
			BindingOperations.ClearBinding(this, SelectedPeakProperty);
		}

		[Localizable(false)]
		private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			StaticLog.LogDebug("Graduation UserControlDataContextChanged");
			if (DataContext == null)
			{
				ClearBinding();
				return;
			}

			// The chromatogram binders follow any non-null context, even one that is not an
			// IAnalytic31View.
			_chromatogramBind.Bind(DataContext);
			_chromatogramsBind.Bind(DataContext);

			var view = DataContext as IAnalytic31View;

			if (view == null)
			{
				ClearBinding();
				return;
			}

			StaticLog.LogDebug("Graduation Binding");

			// OneWay: a change to SelectedPeak here is not pushed back to the view.
			BindingOperations.SetBinding(this, SelectedPeakProperty, new Binding("SelectedPeak")
				{
					Mode = BindingMode.OneWay,
					Source = view
				});
		}
		
		public event PropertyChangedEventHandler PropertyChanged;

		[Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}


		public delegate void PeakChanged(object sender, Peak peak);

		/// <summary>
		/// Collects the chromatograms of the selected rows, except the package's main chromatogram.
		/// The finally block always assigns the list, so a missing grid, view, selection or
		/// package, or a row that is not a PeakTuple (it throws in Cast), leaves graduationEdit
		/// with an empty list.
		/// </summary>
		private void PeakTupleSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var chromatograms = new List<Chromatogram.Model.Chromatogram>();

			try
			{
				var dataGrid = sender as DataGrid;
				var view = DataContext as IAnalytic31View;

				if (dataGrid == null || view == null)
				{
					return;
				}

				var tuples = dataGrid.SelectedItems;
				var package = view.ChromatogramPackage;

				if (tuples == null || package == null)
				{
					return;
				}

				var peakTuples = tuples.Cast<PeakTuple>().ToList();
				var mainChromatogram = package.Chromatogram;

				chromatograms.AddRange(peakTuples.Select(peakTuple => peakTuple.Chromatogram).Where(chromatogram => chromatogram != mainChromatogram));
			}
			catch (Exception exception)
			{
				StaticLog.Log(exception, false);
			}
			finally
			{
				graduationEdit.SelectedChromatograms = chromatograms;
			}
		}

		private void DataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Passes the row under the cursor; when it is not a PeakTuple, the execute method
			// falls back to the table's selected chromatogram.
			OpenCacheChrom.Execute(((DataGrid)sender).CurrentItem);
		}

		private void CreateCommands()
		{
			// CanExecute requires an IAnalytic31View data context and a chromatogram selected in
			// the table.
			OpenCacheChrom = Analytic31Command.CreateCommand(a => OpenCacheChromExecute(a),
				a => OpenCacheChromCanExecute(), Properties.Resources.Graduation_CreateCommands_Открыть, Analytic31CommandType.CacheOpen);
		}
		
		public IAnalytic31Command OpenCacheChrom { get; private set; }


		private bool OpenCacheChromCanExecute()
		{
			return DataContext is IAnalytic31View && peakTupleTable.SelectedChromatogram != null;
		}

		private void OpenCacheChromExecute(object peakTuple)
		{
			var view = DataContext as IAnalytic31View;

			if (view == null)
				return;

			var tuple = peakTuple as PeakTuple;

			// The PeakTuple argument wins over the table selection; with neither chromatogram
			// present, nothing is opened.
			var chromatogra = tuple == null ? peakTupleTable.SelectedChromatogram : tuple.Chromatogram;

			if (chromatogra == null)
				return;

			view.CacheOpen(chromatogra);
		}
	}
}
