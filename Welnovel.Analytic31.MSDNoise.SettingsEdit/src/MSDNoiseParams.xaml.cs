/*
 * Parameter panel for the noise calculation. It holds an MSDNoiseSettings object as a dependency
 * property, and each time a new object is assigned it moves the ionogram width and the selected
 * analysis type to values the panel can offer. The width list is filled before InitializeComponent
 * runs, so it is ready when the markup loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.MSDNoise.SettingsEdit
{
	/// <summary>
	/// Interaction logic for MSDNoiseParams.xaml
	/// </summary>
	public partial class MSDNoiseParams : UserControl, INotifyPropertyChanged
	{
	    /// <summary>
	    /// SettingsChanged is registered as the change callback, so the adjustment in
	    /// OnSettingsChanged also runs when the value comes from a binding; assigning null makes it
	    /// return early.
	    /// </summary>
	    public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(
	        "Settings",
	        typeof(MSDNoiseSettings),
	        typeof(MSDNoiseParams),
	        new PropertyMetadata(null, SettingsChanged));

	    /// .ctor
		public MSDNoiseParams()
		{
			AvailableWidths = new List<double>();
			// Builds ten widths from 0.1 to 1.0 in steps of 0.1: i=1 gives 0.1, and i=10 gives
			// 1.0.
			for (var i = 1; i <= 10; i++)
				AvailableWidths.Add(i / 10.0);
			InitializeComponent();
		}
		public List<double> AvailableWidths { get; private set; }

	    /// <summary>
		/// Настройки
		/// </summary>
		public MSDNoiseSettings Settings
		{
			get { return (MSDNoiseSettings) GetValue(SettingsProperty); }
			set { SetValue(SettingsProperty, value); }
		}

        private static void SettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MSDNoiseParams).OnSettingsChanged();
        }

	    private void OnSettingsChanged()
	    {
            var settings = Settings;
            if (settings == null)
                return;
            // A width not in the list, such as 0.25, is replaced by the last entry, 1.0. The test
            // is exact double equality.
            if (!AvailableWidths.Contains(settings.IonogramWidth))
	            settings.IonogramWidth = AvailableWidths.LastOrDefault();

            // The selection moves to the last type only when at least one type exists and none has
            // the selected id; with an empty list the id stays as it is.
            if (settings.AnalyseTypes.Any() && !settings.AnalyseTypes.Any(a => a.Id == settings.SelectedAnalyseId)) 
                settings.SelectedAnalyseId = settings.AnalyseTypes.Last().Id;

	    }

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
