/*
 * Large passport view built like Passport: each non-null DataContext is passed to a
 * ChromatogramBind owned by the control.
 */
using System.Windows;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	public partial class PassportLarge : IAnalytic31ViewControl
	{
		public PassportLarge()
		{
			InitializeComponent();
		}

		void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (DataContext == null)
			{
				return;
			}

			// A null DataContext returns early above, so the previous binding state stays.
			_chromatogramBind.Bind(DataContext);
		}

		private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
		public ChromatogramBind ChromatogramBind
		{
			get
			{
				return _chromatogramBind;
			}
		}
	}
}
