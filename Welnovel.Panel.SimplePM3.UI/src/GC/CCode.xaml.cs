/*
 * Edits a single integer code parameter. GetEditor parses the parameter's Assigned value into a
 * CodeBundle and returns a new CCode that holds it, with the Param as DataContext. StoreParam
 * writes the bundle's Value back to Assigned as text. The instance the host calls GetEditor on
 * acts only as a factory, and each editor it returns carries its own Code.
 */
using System.Windows;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
	using System.Windows.Controls;

    public class CodeBundle
    {
        public int Value { get; set; }
    }

    public partial class CCode : UserControl, ISimpleExtEdit, IPluginMetadata
    {
        private const string ID = "C_Code";

        public static readonly DependencyProperty CodeProperty =
            DependencyProperty.Register("Code", typeof(CodeBundle), typeof(CCode), new PropertyMetadata(null));

        public CCode()
        {
            InitializeComponent();
        }

        public CodeBundle Code
        {
            get { return (CodeBundle)GetValue(CodeProperty); }
            set { SetValue(CodeProperty, value); }
        }

        public string Id
        {
            get { return ID; }
        }

        public object GetEditor(Param param)
        {
            // Passes an empty version, which the two-argument overload does not read.
            return this.GetEditor(param, "");
        }

        public object GetEditor(Param contextParam, string version)
        {
            var bundle = new CodeBundle
                         {
                             Value = int.TryParse(contextParam.Assigned?.ToString() ?? "", out var value) ? value : 0
                         };
            return new CCode { Code = bundle, DataContext = contextParam };
        }

        public void StoreParam(object editor, Param param)
        {
            if (!(editor is CCode control))
            {
                return;
            }

            // Writes the decimal text of Value, so a stored "007" read by GetEditor is written
            // back as "7".
            param.Assigned = control.Code.Value.ToString() ?? "";
        }

        public string GetVisualValue(Param param)
        {
            return param.Assigned?.ToString() ?? "";
        }
    }
}
