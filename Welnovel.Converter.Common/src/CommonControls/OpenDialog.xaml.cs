/*
 * A modal dialog for picking chromatograms from a project. Show sets the project, queues selection
 * of the given paths and a refresh on the GUI dispatcher, and then blocks in ShowDialog. The open
 * command or a double-click copies the selector's chromatograms into Chromatograms and closes the
 * window, and Show returns that copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Common.Properties;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for OpenDialog.xaml
    /// </summary>
    public partial class OpenDialog
    {
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(OpenDialog), new PropertyMetadata(SelectionMode.Single));

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// This stays null unless the dialog was closed through open or a double-click, so Show
        /// returns null when the dialog is simply closed.
        /// </summary>
        public IEnumerable<ChromatogramBase> Chromatograms { get; private set; }

        public OpenDialog()
        {
            InitializeComponent();
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Settings are saved on every close, whichever way the window is closed.
            Settings.Default.Save();
        }

        public static IList<ChromatogramBase> Show(string project, IEnumerable<string> chromatograms, SelectionMode selectionMode)
        {
            var dialog = new OpenDialog { SelectionMode = selectionMode };
            dialog.Selector.ProjectPath = project;
            // BeginInvoke queues the selection and refresh through the dispatcher instead of
            // running them here.
            GuiDispatcher.Dispatcher.BeginInvoke(new Action(() =>
            {
                dialog.Selector.SelectChromatogramsByPath(chromatograms.ToArray());
                dialog.Selector.Refresh(false);
            }));
            dialog.ShowDialog();
            return dialog.Chromatograms == null ? null : dialog.Chromatograms.ToArray();
        }

        private void CommandOpenCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Open is enabled only when the selection is not empty.
            e.CanExecute = Selector.Chromatograms != null && Selector.Chromatograms.Any();
        }

        private void CommandOpenExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Selector.Chromatograms != null)
                Chromatograms = Selector.Chromatograms.ToArray();
            Close();
        }

        private void SelectorDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Unlike the open command, a double-click does not require a non-empty selection, so
            // Show can return an empty array.
            if (Selector.Chromatograms != null)
                Chromatograms = Selector.Chromatograms.ToArray();
            Close();
        }
    }
}
