/*
 * Grid that shows only parameters in the Diagnostics category.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;


namespace Welnovel.Panel.UI.Controls
{
    public partial class DiagnosticsGrid
    {
        public DiagnosticsGrid()
        {
            InitializeComponent();
        }

        private bool Filter(object obj)
        {
            var param = obj as Param;
            // Rejects non-Param items and parameters whose Tag is null.
            return param != null && param.Tag != null && param.Info.Category.HasFlag(ParamCategory.Diagnostics);
        }
    }
}
