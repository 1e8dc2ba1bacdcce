/*
 * Passport view that hands every non-null DataContext to its own ChromatogramBind, which it
 * exposes read-only to the rest of the program.
 */
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	/// <summary>
	/// Логика взаимодействия для Passport.xaml
	/// </summary>
	public partial class Passport : IAnalytic31ViewControl
	{
		public Passport()
		{
			InitializeComponent();
		}

		void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// With a null DataContext the bind is left as it was.
			if (DataContext == null)
			{
				return;
			}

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
