/*
 * Result panel that exposes one ISQResult through a property raising PropertyChanged, so its
 * bindings redraw when the editor assigns a result or null.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Welnovel.Analytic31.MSDNoise.SettingsEdit
{
	/// <summary>
	/// Interaction logic for MSDNoiseResult.xaml
	/// </summary>
	public partial class MSDNoiseResult : INotifyPropertyChanged
	{
		public MSDNoiseResult()
		{
			InitializeComponent();
		}

        private ISQResult _isqResult;

		public ISQResult ISQResult
		{
			get { return _isqResult; }
			// Notifies on every assignment, including the same value or null.
			set { _isqResult = value; OnPropertyChanged("ISQResult"); }
		}

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
