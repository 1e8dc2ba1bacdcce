/*
 * Declares a notifying row type for isocratic pump steps and a text presenter registered under the
 * isocratic pump program Id. The presenter reads the Param's steps through GradientsBinary and
 * prints only time and flow.
 */
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    /// Each setter goes through SetProperty, so bindings are told of changes to time, flow, the two
    /// switches, the curve and the mark-out state.
    /// </summary>
    public class IsocraticParam : NotifyPropertyChanged
    {
        private double _time;
        private double _flow;
        private SwitchState _switch1;
        private SwitchState _switch2;
        private int _curve;
        private MarkoutState _markOut;


        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value, () => Time); }
        }

        public double Flow
        {
            get { return _flow; }
            set { SetProperty(ref _flow, value, () => Flow); }
        }

        public SwitchState Switch1
        {
            get { return _switch1; }
            set { SetProperty(ref _switch1, value, () => Switch1); }
        }

        public SwitchState Switch2
        {
            get { return _switch2; }
            set { SetProperty(ref _switch2, value, () => Switch2); }
        }

        public int Curve
        {
            get { return _curve; }
            set { SetProperty(ref _curve, value, () => Curve); }
        }

        public MarkoutState MarkOut
        {
            get { return _markOut; }
            set { SetProperty(ref _markOut, value, () => MarkOut); }
        }
    }

    /// <summary>
    /// Програмная установка градиента
    /// </summary>
    public class PumpProgPresenterIsocratic : IParamTextPresenter, IPluginMetadata
    {
        private const string ID = "CALNORENPump_Isocratic_IsocraticDevice.Program";

        public virtual string Id
        {
            get { return ID; }
        }

        public string GetText(Param param)
        {
            // Steps are written as "(time-flow)" joined by "; ", e.g. "(0-1); (10-1.5)";
            // composition values in the steps are left out.
            return string.Join("; ", (from gradient in new GradientsBinary(param)
                                      select string.Format("({0}-{1})", gradient.Time, gradient.Flow)));
        }

    }


}
