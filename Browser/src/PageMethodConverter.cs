/*
 * Finds every .mthx method file under the projects folder and shows each as a checkable entry,
 * then runs an external converter on the checked files and streams its output into a text box. The
 * constructor fills MethodsCheckList from disk with every entry unchecked. The check-all handlers
 * rebuild the whole list from disk, so any single ticks are replaced by the new uniform state.
 * Help and Back move through the page's NavigationService.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model.Helpers;

namespace Browser
{
    public partial class PageMethodConverter : Page
    {
        public PageMethodConverter()
        {
            InitializeComponent();

            MethodsCheckList = new ObservableCollection<Method>();
            CreateMethodsList(false);
        }

        public ObservableCollection<Method> MethodsCheckList { get; set; }

        private void CreateMethodsList(bool state)
        {
            // With no projects folder the method returns before Clear, so the list keeps whatever
            // entries it had.
            if (!Directory.Exists(Analytic3DataPath.Projects))
            {
                return;
            }

            var files = Directory.GetFiles(Analytic3DataPath.Projects, "*.mthx", SearchOption.AllDirectories);
            MethodsCheckList.Clear();
            foreach (var file in files)
            {
                // The header is the path relative to the projects folder with ".methods\" and the
                // extension removed, e.g. "P\.methods\B.mthx" under the root becomes "P\B".
                var header = file
                    .Replace(Analytic3DataPath.Projects + "\\", "")
                    .Replace(".methods\\", "")
                    .Replace(".mthx", "");
                var method = new Method
                {
                    Header = header,
                    Path = file,
                    IsChecked = state,
                };
                MethodsCheckList.Add(method);
            }
        }

        private void ConvertClick(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(NavigatorHelper.PathModeConverter))
            {
                MessageBox.Show(Properties.Resources.ConverterNotFound);
                return;
            }

            // The checked paths are joined with "|" and quoted as one argument, e.g.
            // Methods="a.mthx|b.mthx"; with none checked the converter still starts with
            // Methods="".
            var methodsList = "\"" + string.Join("|", MethodsCheckList
                .Where(m => m.IsChecked)
                .Select(m => m.Path)) + "\"";

            Output.Text = string.Empty;
            Output.Visibility = Visibility.Visible;
            ProcessExecutor.Start(NavigatorHelper.PathModeConverter, "Methods=" + methodsList, (output) =>
            {
                // Invoke runs the append on the UI thread, which WPF requires before the text box
                // can be changed.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Output.Text += output + Environment.NewLine;
                    Output.ScrollToEnd();
                }));
            });
        }

        private void CheckAllMethodsChecked(object sender, RoutedEventArgs e)
        {
            CreateMethodsList(true);
        }

        private void CheckAllMethodsUnchecked(object sender, RoutedEventArgs e)
        {
            CreateMethodsList(false);
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
            const string DocName = "navigator_method_converter";
            var path = NavigatorHelper.GetDocPathByHelpId(DocName);
            if (NavigationService == null)
            {
                return;
            }

            // One manuals page is made on first use and reused; OpenDocument then loads this
            // page's document into it.
            if (NavigatorHelper.Manuals == null)
            {
                NavigatorHelper.Manuals = new PageManuals(path);
            }

            NavigationService.Navigate(NavigatorHelper.Manuals);
            NavigatorHelper.Manuals.OpenDocument(path);
        }
    }

    public class Method
    {
        public string Header { get; set; }
        public string Path { get; set; }
        public bool IsChecked { get; set; }
    }
}
