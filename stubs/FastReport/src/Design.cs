// Stand-in for FastReport .NET's designer types (the designer itself does not exist here).
using System;
using System.Windows.Forms;

namespace FastReport.Design
{
    public class Designer : UserControl
    {
        public Report Report { get; set; }
    }

    public class OpenSaveDialogEventArgs : EventArgs
    {
        public OpenSaveDialogEventArgs(Designer designer) { Designer = designer; }
        public Designer Designer { get; }
        public string FileName { get; set; }
        public bool Cancel { get; set; }
        public object Data { get; set; }
    }

    public class OpenSaveReportEventArgs : EventArgs
    {
        public OpenSaveReportEventArgs(Report report, string fileName, object data, bool isPlugin)
        {
            Report = report; FileName = fileName; Data = data; IsPlugin = isPlugin;
        }
        public Report Report { get; }
        public string FileName { get; }
        public object Data { get; }
        public bool IsPlugin { get; }
    }
}

namespace FastReport.Design.StandardDesigner
{
    public class DesignerControl : FastReport.Design.Designer { }
}

namespace FastReport.TypeEditors
{
    /// <summary>Property-grid editor of an expression in the real designer.</summary>
    public class ExpressionEditor : System.Drawing.Design.UITypeEditor { }
}
