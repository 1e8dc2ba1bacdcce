/*
 * View control whose code only loads its markup through InitializeComponent.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	public partial class ModeAndConfigEx : IAnalytic31ViewControl
	{
		public ModeAndConfigEx()
		{
			InitializeComponent();
		}
	}
}
