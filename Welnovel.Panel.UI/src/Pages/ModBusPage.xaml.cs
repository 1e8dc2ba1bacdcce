/*
 * Hosts a ModBus slave control and exposes that control's ExtControl as the page's external
 * control, under the help key "ModBusPage". The page is a lazily created singleton, and Reset
 * discards it.
 */
using System.Windows.Controls;
using Welnovel.ModBus.Slave;

namespace Welnovel.Panel.UI.Pages
{
	public partial class ModBusPage : IPanelPage
	{
		public ModBusPage()
		{
			InitializeComponent();
		}

		public System.Windows.FrameworkElement ExternalControl
		{
			get { return this.SlaveControl.ExtControl; }
		}

		public string CurrentHelpKey
		{
			get { return "ModBusPage"; }
		}

		private static ModBusPage _instance;
		public static ModBusPage Instance
		{
			get { return _instance ?? (_instance = new ModBusPage()); }
		}

		public void Reset()
		{
			_instance = null;
		}

        private bool NewParamsFilter(ModBusParam param)
        {
            return true;
        }
	}
}
