/*
 * Code-behind for the single-process main view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls
{
	public partial class SingleProcessMainControl
	{
		public SingleProcessMainControl()
		{
			InitializeComponent();
		}
	}
}
