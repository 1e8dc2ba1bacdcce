/*
 * Edits a two-solvent pump program as a list of steps and registers as an external editor with a
 * graph for the binary pump program Id. GetEditor makes a fresh control whose Gradients collection
 * is loaded from the given Param. StoreParam writes a control's steps into a Param, and
 * GetVisualValue summarizes a Param's first step without any control. OnAdd and OnDelete change
 * the list from its end, and BinaryGradientGraph draws it.
 */
using System.Linq;
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    /// Логика взаимодействия для CalnorenPumpBinaryGradientControl.xaml
    /// </summary>
    public partial class CalnorenPumpBinaryGradientControl : IExtEdit, IPluginMetadata, IExtEditGraphicSupport
    {
        private const string ID = "CALNORENPump_Binary_BinaryDevice.Program";

        public static readonly DependencyProperty ValvesVisibilityProperty = DependencyProperty.Register("ValvesVisibility", typeof(Visibility), typeof(CalnorenPumpBinaryGradientControl), new PropertyMetadata(Visibility.Visible));

        public Visibility ValvesVisibility
        {
            get { return (Visibility)GetValue(ValvesVisibilityProperty); }
            set { SetValue(ValvesVisibilityProperty, value); }
        }

        public CalnorenPumpBinaryGradientControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty GradientsProperty = DependencyProperty.Register("Gradients", typeof(GradientsBinary), typeof(CalnorenPumpBinaryGradientControl), new PropertyMetadata(null));

        public GradientsBinary Gradients
        {
            get { return (GradientsBinary)GetValue(GradientsProperty); }
            set { SetValue(GradientsProperty, value); }
        }

        #region Реализация IExtEditor


        public virtual string Id
        {
            get { return ID; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            // The new editor takes its ValvesVisibility from the instance the host called, so a
            // value set on the registered instance carries over to every editor it makes.
            var control = new CalnorenPumpBinaryGradientControl { DataContext = contextParam, Gradients = new GradientsBinary(contextParam), ValvesVisibility = ValvesVisibility };

            return control;
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var pump = editor as CalnorenPumpBinaryGradientControl;
            if (pump == null) return;

            pump.Gradients.ToParam(param);
        }

        string IExtEdit.GetVisualValue(Param param)
        {
            var g = new GradientsBinary(param).FirstOrDefault();
            // For a first step with A 70 and B 30 this gives "A=70%; B=30%;"; with no steps it
            // returns null.
            return g != null ? string.Format("A={0}%; B={1}%;", g.A, g.B) : null;
        }
        #endregion

        public GraphBase GetGraphicControl()
        {
            return new BinaryGradientGraph();
        }

        private void OnAdd(object sender, System.EventArgs e)
        {
            // The new step's SemiPreparativeMode comes from the Param set as DataContext in
            // GetEditor; if DataContext is not a Param the helper receives null and returns false.
            Gradients.Add(new GradientStepBinary{SemiPreparativeMode = SemiPreparativeHelper.IsSemiPreparative(DataContext as Param)});
        }

        private void OnDelete(object sender, System.EventArgs e)
        {
            // Unlike the oven and isocratic editors, this one lets the last step be removed,
            // leaving an empty list.
            if (Gradients.Count < 1) return;

            Gradients.RemoveAt(Gradients.Count - 1);
        }

    }
}
