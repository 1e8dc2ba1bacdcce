/*
 * Edits a quaternary pump program as an editable list of gradient steps and summarizes it as text.
 * GetEditor builds a fresh control whose Gradients collection reads the param's Assigned values
 * and then writes the whole list back to that same param after every add, remove or step property
 * change. OnAdd and OnDelete change the list only at its end. GradientStep keeps the A percentage
 * as whatever B, C and D leave of 100. StoreParam serializes the editor's steps into the param it
 * is handed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    ///     CalnorenPumpQuaternaryGradientControl.xaml
    /// </summary>
    public partial class CalnorenPumpQuaternaryGradientControl : IExtEdit, IExtEditGraphicSupport
    {
        /// <summary>
        /// Defaults to Visible; GetEditor copies this instance's value onto each editor it creates,
        /// so setting it on the registered instance affects every editor produced later.
        /// </summary>
        public static readonly DependencyProperty ValvesVisibilityProperty = DependencyProperty.Register("ValvesVisibility", typeof(Visibility), typeof(CalnorenPumpQuaternaryGradientControl), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Stays null until GetEditor assigns it; OnAdd and OnDelete dereference it, so they expect
        /// an editor created by GetEditor.
        /// </summary>
        public static readonly DependencyProperty GradientsProperty = DependencyProperty.Register("Gradients", typeof(Gradients), typeof(CalnorenPumpQuaternaryGradientControl), new PropertyMetadata(null));

        /// <summary>
        /// Same id string as PumpProgPresenterQuaternary uses, so both are registered under one
        /// program parameter.
        /// </summary>
        private const string ID = "CALNORENPump_Quaternary_Device.Program";

        public CalnorenPumpQuaternaryGradientControl()
        {
            InitializeComponent();
        }

        public Visibility ValvesVisibility
        {
            get { return (Visibility)GetValue(ValvesVisibilityProperty); }
            set { SetValue(ValvesVisibilityProperty, value); }
        }

        public Gradients Gradients
        {
            get { return (Gradients)GetValue(GradientsProperty); }
            set { SetValue(GradientsProperty, value); }
        }
        public virtual string Id
        {
            get { return ID; }
        }

        /// <summary>
        /// Returns a new control on each call rather than this one, and ignores version. The
        /// Gradients built here is bound to contextParam and keeps rewriting its Assigned as the
        /// user edits.
        /// </summary>
        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            return new CalnorenPumpQuaternaryGradientControl
            {
                DataContext = contextParam,
                Gradients = new Gradients(contextParam),
                ValvesVisibility = ValvesVisibility,
            };
        }


        /// <summary>
        /// Anything other than an editor of this type, including null, is ignored. The param passed
        /// here can differ from the one given to GetEditor, so this writes the current steps into
        /// whichever param the caller supplies.
        /// </summary>
        void IExtEdit.StoreParam(object editor, Param param)
        {
            var gradientControl = editor as CalnorenPumpQuaternaryGradientControl;
            if (gradientControl == null)
            {
                return;
            }
            gradientControl.Gradients.ToParam(param);
        }

        /// <summary>
        /// Only the first step is shown; with no stored steps the result is null. Example: stored
        /// values starting 0, 1, 70, 30, 0, 0 give "A=70%; B=30%; C=0%; D=0%;".
        /// </summary>
        public string GetVisualValue(Param param)
        {
            var gradientStep = new Gradients(param).FirstOrDefault();
            return gradientStep == null ? null : $"A={gradientStep.A}%; B={gradientStep.B}%; C={gradientStep.C}%; D={gradientStep.D}%;";
        }

        private void OnAdd(object sender, System.EventArgs e)
        {
            // The new step takes its semi-preparative flag from the bound param, which sets its
            // Flow limit (50 instead of 10). It starts as A=100 with B, C and D at 0, and the
            // collection change writes the param at once.
            Gradients.Add(new GradientStep { SemiPreparativeMode = SemiPreparativeHelper.IsSemiPreparative(DataContext as Param) });
        }

        private void OnDelete(object sender, System.EventArgs e)
        {
            // Removes only the last step; an empty list is left as is.
            if (Gradients.Count < 1)
            {
                return;
            }
            Gradients.RemoveAt(Gradients.Count - 1);
        }

        public GraphBase GetGraphicControl()
        {
            return new QuaternaryGradientGraph();
        }
    }

    /// <summary>
    /// One program step: time, flow, four solvent percentages, two switch states, a curve number
    /// and a mark-out state, each setter clamping or deriving its value before notifying.
    /// </summary>
    public class GradientStep : NotifyPropertyChanged
    {
        /// <summary>
        /// Starts at 100 so a new step with B, C and D at 0 adds up to 100.
        /// </summary>
        private double _as = 100;

        private double _time;

        private double _flow;

        private double _b;

        private double _c;

        private double _d;

        private SwitchState _switch1;

        private SwitchState _switch2;

        private int _curve;

        private MarkoutState _markOut;

        private bool _semiPreparativeMode;

        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                SetProperty(ref _time, ToRange(value, 0, 10000));
            }
        }

        public double Flow
        {
            get
            {
                return this._flow;
            }
            set
            {
                // The limit depends on SemiPreparativeMode at the moment of setting; changing the
                // mode later does not re-clamp an existing Flow.
                SetProperty(ref _flow, SemiPreparativeMode ? ToRange(value, 0, 50) : ToRange(value, 0, 10));
            }
        }

        public double A
        {
            get
            {
                return _as;
            }
            set
            {
                // Clamped only to 0..100, not checked against B, C and D; the next set of B, C or
                // D recomputes it.
                SetProperty(ref _as, ToRange(value, 0, 100));
            }
        }

        public double B
        {
            get
            {
                return _b;
            }
            set
            {
                // B may use only what C and D leave. Example: C=30, D=20, setting B=70 stores B=50
                // and Adjust sets A=0. The change is raised even when the value did not change.
                _b = ToRange(value, 0, 100 - (C + D));
                Adjust();
                RaisePropertyChanged("B");
            }
        }

        public double C
        {
            get
            {
                return _c;
            }
            set
            {
                // Same rule as B: capped at 100 minus B and D, then A is recomputed.
                _c = ToRange(value, 0, 100 - (B + D));
                Adjust();
                RaisePropertyChanged("C");
            }
        }

        public double D
        {
            get
            {
                return _d;
            }
            set
            {
                // Same rule as B: capped at 100 minus B and C, then A is recomputed.
                _d = ToRange(value, 0, 100 - (C + B));
                Adjust();
                RaisePropertyChanged("D");
            }

        }    

        public SwitchState Switch1
        {
            get
            {
                return this._switch1;
            }
            set
            {
                SetProperty(ref _switch1, value);
            }
        }

        public SwitchState Switch2
        {
            get
            {
                return this._switch2;
            }
            set
            {
                SetProperty(ref _switch2, value);
            }
        }

        public int Curve
        {
            get
            {
                return this._curve;
            }
            set
            {
                SetProperty(ref _curve, value);
            }
        }

        public MarkoutState MarkOut
        {
            get
            {
                return this._markOut;
            }
            set
            {
                SetProperty(ref _markOut, value);
            }
        }

        /// <summary>
        /// Public mutable field, not a constant; its value is the name raised for
        /// SemiPreparativeMode changes.
        /// </summary>
        public string SemiPreparativeModePropertyName = "SemiPreparativeMode";

        public bool SemiPreparativeMode
        {
            get
            {
                return _semiPreparativeMode;
            }
            set
            {
                SetProperty(ref _semiPreparativeMode, value, SemiPreparativeModePropertyName);
            }
        }

        /// <summary>
        /// Virtual so derived steps can derive A differently. Example: B=20, C=10, D=5 gives A=65.
        /// While B, C and D come only through their setters their sum stays at most 100, so A lands
        /// in 0..100.
        /// </summary>
        protected virtual void Adjust()
        {
            A = 100 - B - C - D;
        }

        /// <summary>
        /// Clamps value into [min, max]; when max is below min the result is min. Example:
        /// ToRange(120, 0, 100) is 100.
        /// </summary>
        private static double ToRange(double value, double min, double max)
        {
            return System.Math.Max(min, System.Math.Min(max, value));
        }
    }

    /// <summary>
    /// Closes the generic collection over GradientStep for this control, the presenter and
    /// GetVisualValue.
    /// </summary>
    public class Gradients : GradientsBase<GradientStep>
    {
        public Gradients(Param param):base(param)
        {
        }
    }
}
