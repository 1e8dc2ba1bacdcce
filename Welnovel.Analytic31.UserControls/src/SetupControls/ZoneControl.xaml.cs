/*
 * Control whose button calls Gui.Reset, a member brought in by the static using of
 * UserControlClasses.
 */
using System.Windows;
using System.Windows.Controls;
using static Welnovel.Analytic31.UserControls.Classes.UserControlClasses;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
	/// <summary>
	/// Логика взаимодействия для ZoneControl.xaml
	/// </summary>
	public partial class ZoneControl : UserControl
	{
		public ZoneControl()
		{
			InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Gui.Reset();
		}
	}
}
