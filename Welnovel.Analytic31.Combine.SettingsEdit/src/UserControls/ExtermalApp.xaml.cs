using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.SettingsEdit.UserControls
{
    /// <summary>
    /// Editor of the LIMS external program (parameter LimsExternalApp): the program path and its arguments,
    /// where &lt;XML&gt; or &lt;JSON&gt; stand for the report file (Lims.SendToLims replaces them). Result gives
    /// the command line "program arguments", which ReportSectionProcessor.RunExternalApp splits again.
    /// </summary>
    public partial class ExtermalApp : UserControl
    {
        private const string ArgXml = "<XML>";
        private const string ArgJson = "<JSON>";

        public event Action<string> Result;

        public ExtermalApp(string value)
        {
            InitializeComponent();
            var parts = (value ?? "").ParseAppPath();
            AppPath.Text = parts[0];
            Arguments.Text = parts[1];
            ArgumentsKind.SelectedIndex = parts[1] == ArgXml ? 0 : parts[1] == ArgJson ? 1 : 2;
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog { Filter = @"EXE|*.exe" };
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            AppPath.Text = dlg.FileName;
        }

        private void ArgumentsKindChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Arguments == null)
                return;
            if (ArgumentsKind.SelectedIndex == 0)
                Arguments.Text = ArgXml;
            else if (ArgumentsKind.SelectedIndex == 1)
                Arguments.Text = ArgJson;
            Arguments.IsReadOnly = ArgumentsKind.SelectedIndex != 2;
        }

        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            Result?.Invoke(string.IsNullOrEmpty(AppPath.Text) ? "" : (AppPath.Text + " " + Arguments.Text).Trim());
        }
    }
}
