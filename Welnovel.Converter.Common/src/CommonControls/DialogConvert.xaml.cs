/*
 * Modal dialog that builds a target project from the chosen format plugin and the path held by the
 * hosted target control. It starts conversion into that project through ConvertionManager and
 * returns the project from Execute, or null if the dialog was closed without OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for DialogConvert.xaml
    /// </summary>
    public partial class DialogConvert
    {
        /// <summary>
        /// Static; cleared at the start of each Execute, so a cancelled dialog returns null.
        /// </summary>
        private static ProjectBase _result;

        public static ProjectBase Execute()
        {
            _result = null;
            var dlg = new DialogConvert();
            // ShowDialog blocks until the window closes, by which time BtnOkClick has set _result
            // if OK was pressed.
            dlg.ShowDialog();

            return _result;
        }
        
        private DialogConvert()
        {
            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            var plugin = (IConverterPlugin)cbFormat.SelectedItem;
            // The path comes from whichever TargetPathControlBase ccTarget currently hosts.
            var path = ((TargetPathControlBase)ccTarget.Content).Path;

            var outProject = plugin.GetProjectByPath(path);           
            
            ConvertionManager.Instance.Convert(outProject);
            // _result is set after Convert returns, and the window is then disabled and closed,
            // which ends ShowDialog in Execute.
            _result = outProject;

            this.WindowStyle = WindowStyle.None;
            this.IsEnabled = false;
            Close();

        }

        private void ConvertionFinished(object sender, EventArgs e) {
            Close();
        }
    }
}
