/*
 * Code-behind for the reboot task's settings view; its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.Emergency.Reboot
{
	/// <summary>
	/// Interaction logic for RebootTaskSettingsControl.xaml
	/// </summary>
	public partial class RebootTaskSettingsControl : UserControl
	{
		public RebootTaskSettingsControl()
		{
			this.InitializeComponent();
		}
	}
}
