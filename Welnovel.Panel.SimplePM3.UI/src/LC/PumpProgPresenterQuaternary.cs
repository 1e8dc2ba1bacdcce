/*
 * Renders a quaternary pump program param as text, one parenthesized group per step joined by ";
 * ", for example "(5-1-A70%-B30%-C0%-D0%)"; a program with no steps gives an empty string.
 */
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
	public class PumpProgPresenterQuaternary : IParamTextPresenter, IPluginMetadata
	{
        private const string ID = "CALNORENPump_Quaternary_Device.Program";

        public virtual string Id
        {
            get { return ID; }
        }

        public string GetText(Param param)
        {
			return string.Join("; ", new Gradients(param).Select(gradient => string.Format("({0}-{1}-A{2}%-B{3}%-C{4}%-D{5}%)", gradient.Time, gradient.Flow, gradient.A, gradient.B, gradient.C, gradient.D)));
        }
	}
}
