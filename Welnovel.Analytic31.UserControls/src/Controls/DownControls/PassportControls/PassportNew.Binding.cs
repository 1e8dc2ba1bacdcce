using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	public partial class PassportNew
	{
		
	}
}
