/*
 * Code-behind for the mass page: it loads the XAML and binds it to a new MassPageViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Msd.Tuner.Pages
{
	/// <summary>
	/// MassPage.xaml 的交互逻辑
	/// </summary>
	public partial class MassPage : Page
	{
		public MassPage()
		{
			InitializeComponent();
			DataContext = new MassPageViewModel();
		}
	}
}
