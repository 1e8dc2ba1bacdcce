/*
 * Button command whose every click steps the parameter's integer value by one, wrapping below 100.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.Common
{
    public class WelnovelSfdStartCalibration : ButtonCommand
    {
        public override string Id
        {
            get { return "WelnovelSfd_StartCalibration"; }
        }

        protected override string Name
        {
            get {return "Калибровка";}
        }

        protected override void OnClick(Param param)
        {
            // Reads the current value as an int and adds one, modulo 100. For example, 42 becomes
            // 43 and 99 becomes 0.
            param.Assigned = (ParamValueHelper.GetValue<int>(param, p => p.Assigned) + 1)%100;
        }
    }
}
