/*
 * View control whose only code runs the component setup; its soft-update pair has empty bodies.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	public partial class ModeAndConfig : IAnalytic31ViewControl
	{
		public ModeAndConfig()
		{
			InitializeComponent();
		}

        /// <summary>
        /// This method and EndSoftUpdate have empty bodies, so calling them changes nothing.
        /// </summary>
        public void BeginSoftUpdate()
        {
        }

        public void EndSoftUpdate()
        {
        }
    }
}
