using Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	public partial class Mode
	{
	}
}
