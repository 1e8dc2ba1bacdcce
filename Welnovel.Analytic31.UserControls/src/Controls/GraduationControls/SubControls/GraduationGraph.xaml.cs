/*
 * Shows a calibration plot for the selected peak and rebuilds it whenever the peak, a
 * chromatogram's Purpose, or the DataContext's chromatogram collection changes. Each non-null
 * DataContext is handed to two bind helpers, whose events lead into Render. Render wraps the peak
 * together with its owning package and channel for the plot. ActivePoint is bound two-way to the
 * plot's ActivePointProperty, so the point the plot marks and this property follow each other.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls
{
	/// <summary>
	/// Логика взаимодействия для GraduationGraph.xaml
	/// </summary>
	public partial class GraduationGraph : INotifyPropertyChanged
	{
		private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
		private readonly ChromatogramsBind _chromatogramsBind = new ChromatogramsBind();

		/// <summary>
		/// Текуща точка
		/// </summary>
		private Chromatogram.Model.Chromatogram _activePoint;

		public GraduationGraph()
		{
			InitializeComponent();
			_chromatogramBind.BindPropertyChanged += ChromatogramBindBindPropertyChanged;
			_chromatogramsBind.ChromatogramsCollectionBind.CollectionChanged += CollectionBindCollectionChanged;
			// The TwoWay binding with a PropertyChanged trigger copies the plot's active point
			// here immediately, and OnPropertyChanged("ActivePoint") pushes values set here back
			// to the plot.
			BindingOperations.SetBinding(_plot, CalibrationPlot.ActivePointProperty,
				new System.Windows.Data.Binding("ActivePoint")
				{ Source = this, Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
		}

		private static void SelectedPeakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((GraduationGraph)d).OnSelectedPeakChanged();
		}

		public static readonly DependencyProperty SelectedPeakProperty =
			DependencyProperty.Register("SelectedPeak", typeof (Peak), typeof (GraduationGraph),
				new PropertyMetadata(null, SelectedPeakChanged));

		public Peak SelectedPeak
		{
			get { return (Peak) GetValue(SelectedPeakProperty); }
			set { SetValue(SelectedPeakProperty, value); }
		}

		/// <summary>
		/// Текущая точка
		/// </summary>

		public Chromatogram.Model.Chromatogram ActivePoint
		{
			get { return _activePoint; }
			set
			{
				_activePoint = value;
				OnPropertyChanged("ActivePoint");
			}
		}

		private void ChromatogramBindBindPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Only Purpose changes re-render; any other property name is ignored.
				case "Purpose":
					Render();
					break;
			}
		}

		void CollectionBindCollectionChanged(object sender, System.EventArgs e)
		{
			Render();
		}

		private void OnSelectedPeakChanged()
		{
			Render();
		}

		private void Render()
		{
			Peak peak = SelectedPeak;
			// A null peak clears the plot. Otherwise the wrapper gets the peak plus the
			// ChromatogramPackage and Channel found above it through FindOwner.
			_plot.Peak = peak == null ? null : new PeakWrapper(peak, peak.FindOwner<ChromatogramPackage>(), peak.FindOwner<Channel>());
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A null context leaves the earlier binds in place instead of clearing them.
			if (DataContext == null)
				return;
			_chromatogramBind.Bind(DataContext);
			_chromatogramsBind.Bind(DataContext);
		}

		/// <summary>
		/// Only repaints the plot canvas; unlike Render, it does not build a new peak wrapper.
		/// </summary>
		public void Redraw()
		{
			((BitmapCanvas)_plot).InvalidateVisual();
		}
	}
}
