/*
 * Edits an oven program as a table of rows and plugs into the host as an external editor with a
 * graph. The host calls GetEditor for a fresh control whose OvenParams wraps the given Param, and
 * that collection writes each row change straight back into it. StoreParam writes a control's rows
 * into whichever Param the host passes. GetVisualValue reads a Param without building a control.
 */
using System;
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    /// Interaction logic for CALNORENOvenControl.xaml
    /// </summary>
    public partial class CalnorenOvenControl : IExtEditGraphicSupport, IExtEdit, IPluginMetadata
    {
        private const string Id = "CALNORENOven_Device.Program";
        public static readonly DependencyProperty OvenParamsProperty=DependencyProperty.Register("OvenParams",typeof(OvenParams),typeof(CalnorenOvenControl),new PropertyMetadata(null));
        public CalnorenOvenControl()
        {
            InitializeComponent();
        }

        public OvenParams OvenParams
        {
            get { return (OvenParams)GetValue(OvenParamsProperty); }
            set { SetValue(OvenParamsProperty, value); }
        }        
        #region Реализация IExtEditor


        string IPluginMetadata.Id
        {
            get { return Id; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            // A new control is built on each call rather than returning this one, so each editor
            // has its own rows tied to contextParam.
            var control = new CalnorenOvenControl { DataContext = contextParam, OvenParams = new OvenParams(contextParam) };

            return control;
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var oven = editor as CalnorenOvenControl;
            if (oven == null) return;

            // Writes the editor's current rows back into the given parameter. This happens only
            // when the editor is an CalnorenOvenControl.
            oven.OvenParams.ToParam(param);
        }

        string IExtEdit.GetVisualValue(Param param)
        {
            var gradients = new OvenParams(param);
            // Shows only the first row's temperature in the Param's own display format, or null
            // when the Param holds no complete row.
            return gradients.Count > 0 ? gradients[0].Temperature.ToString(param.Info.Format) : null;
        }
        #endregion

        public GraphBase GetGraphicControl()
        {
            return new OvenGraph();
        }

        private void OnAdd(object sender, EventArgs e)
        {
            OvenParams.Add(new OvenParam());
        }

        private void OnDelete(object sender, EventArgs e)
        {
            // Keeps at least one row: with a single row left the click does nothing.
            if (OvenParams.Count < 2) return;

            OvenParams.RemoveAt(OvenParams.Count - 1);
        }

    }
}
