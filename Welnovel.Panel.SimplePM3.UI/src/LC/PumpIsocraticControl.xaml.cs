/*
 * Edits an isocratic pump program as a list of steps and serves as editor, metadata and graph
 * source for the isocratic program Id. GetEditor creates a fresh control with a Gradients
 * collection loaded from the given Param and with the caller's ValvesVisibility. StoreParam writes
 * an editor's steps into a Param, and GetVisualValue shows the first step's flow. OnAdd appends a
 * plain GradientStep, and OnDelete removes the last one.
 */
using System;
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
    /// Логика взаимодействия для CalnorenPumpIsocraticControl.xaml
    /// </summary>
    public partial class CalnorenPumpIsocraticControl : IExtEdit, IPluginMetadata, IExtEditGraphicSupport
    {
        private const string ID = "CALNORENPump_Isocratic_IsocraticDevice.Program";

        public static readonly DependencyProperty ValvesVisibilityProperty = DependencyProperty.Register("ValvesVisibility", typeof(Visibility), typeof(CalnorenPumpIsocraticControl), new PropertyMetadata(Visibility.Visible));

        public Visibility ValvesVisibility
        {
            get { return (Visibility)GetValue(ValvesVisibilityProperty); }
            set { SetValue(ValvesVisibilityProperty, value); }
        }

        public CalnorenPumpIsocraticControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty GradientsProperty = DependencyProperty.Register("Gradients", typeof(Gradients), typeof(CalnorenPumpIsocraticControl), new PropertyMetadata(null));

        public Gradients Gradients
        {
            get { return (Gradients)GetValue(GradientsProperty); }
            set { SetValue(GradientsProperty, value); }
        }

        #region Реализация IExtEditor


        public virtual string Id
        {
            get { return ID; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            // ValvesVisibility is copied from the instance the host holds, so that instance
            // decides the setting for every editor made from it.
            var control = new CalnorenPumpIsocraticControl { DataContext = contextParam, Gradients = new Gradients(contextParam), ValvesVisibility = ValvesVisibility };

            return control;
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var pump = editor as CalnorenPumpIsocraticControl;
            if (pump == null) return;

            pump.Gradients.ToParam(param);
        }

        string IExtEdit.GetVisualValue(Param param)
        {
            var gradients = new Gradients(param);
            // A Param with no steps gives null; otherwise the first step's flow is shown in the
            // Param's display format.
            return gradients.Count > 0 ? gradients[0].Flow.ToString(param.Info.Format) : null;
        }
        #endregion

        public GraphBase GetGraphicControl()
        {
            return new IsocraticGraph();
        }

        private void OnAdd(object sender, System.EventArgs e)
        {
            // SemiPreparativeMode is read from the Param bound as DataContext and is false when
            // there is none.
            Gradients.Add(new GradientStep { SemiPreparativeMode = SemiPreparativeHelper.IsSemiPreparative(DataContext as Param) });
        }

        private void OnDelete(object sender, System.EventArgs e)
        {
            // With one step left the click does nothing, so this handler cannot empty the program.
            if (Gradients.Count < 2) return;

            Gradients.RemoveAt(Gradients.Count - 1);
        }

    }
}
