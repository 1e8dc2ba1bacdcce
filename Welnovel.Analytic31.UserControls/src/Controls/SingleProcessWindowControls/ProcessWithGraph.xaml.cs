/*
 * A WPF control that holds a plugin UI object alongside a graph and can register its chart row
 * height with a UniversalStorage under an id-based key. Setting PluginUI raises PropertyChanged so
 * bindings pick up the new object, and SetMain forwards to the graph.
 */
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls
{
	public partial class ProcessWithGraph : IRegisterable, INotifyPropertyChanged
	{
		public ProcessWithGraph()
		{
			InitializeComponent();
		}

		public object PluginUI
		{
			get { return _pluginUi; }
			set
			{
				_pluginUi = value;
				// The notification is raised on every set, even when the same object is assigned
				// again.
				OnPropertyChanged("PluginUI");
			}
		}

		public void Register(UniversalStorage storage, string id)
		{
			// The saved value is the chart row height; half of the current ActualHeight is passed
			// as the fallback when nothing is stored yet.
			storage.Register(id + "GridSplitterPosition", () => chartRow.Height.Value,
			                 a => chartRow.Height = ((double)a).ToGridLength(),
			                 ActualHeight/2);
		}

		public void SetMain(bool value)
		{
			graph.SetMain(value);
		}

		#region Fields

		private object _pluginUi;

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Protected Methods

		protected void OnPropertyChanged(string propertyName)
		{
			// Copying the handler to a local first avoids a null call if the last subscriber
			// detaches between the check and the invoke.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
