/*
 * Defines the binary pump step, whose Adjust sets A to what B leaves of 100, its step collection
 * loaded from a Param, and a text presenter for the binary program Id.
 */
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public class GradientStepBinary : GradientStep
    {
        protected override void Adjust()
        {
            // For B = 30 this sets A = 70.
            A = 100 - B;
        }
    }

    public class GradientsBinary : GradientsBase<GradientStepBinary>
    {
        public GradientsBinary(Param param)
            : base(param)
        {
        }
    }

    public class PumpProgPresenterBinary : IParamTextPresenter, IPluginMetadata
    {
        private const string ID = "CALNORENPump_Binary_BinaryDevice.Program";

        public virtual string Id
        {
            get { return ID; }
        }

        public string GetText(Param param)
        {
            // Each step becomes "(time-flow-A%-B%)", and steps are joined with "; ", e.g.
            // "(0-1-A70%-B30%); (5-1-A50%-B50%)"; an empty program gives an empty string.
            return string.Join("; ", (from gradient in new GradientsBinary(param)
                                      select string.Format("({0}-{1}-A{2}%-B{3}%)", gradient.Time, gradient.Flow, gradient.A, gradient.B)));
        }
    }
}
