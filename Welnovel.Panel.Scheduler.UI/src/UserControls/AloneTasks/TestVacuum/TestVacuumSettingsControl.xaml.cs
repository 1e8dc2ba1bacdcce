/*
 * Code-behind for the TestVacuum settings view, whose DataContext must be a TestVacuumTask for any
 * command to act. Command handlers add processing sections to its ProcessingManager, up to four,
 * and remove them, always taking the last one. Other handlers load or save the whole
 * ProcessingManager through file dialogs and Serializer. Two converters turn a numeric offset into
 * a left margin and a width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Events;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;
using Welnovel.Panel.Scheduler.UI.Properties;
using Welnovel.Panel.UI.Common.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    /// <summary>
    /// Interaction logic for TestVacuumSettingsControl.xaml
    /// </summary>
    public partial class TestVacuumSettingsControl : UserControl
    {
        public TestVacuumSettingsControl()
        {
            InitializeComponent();
        }

        private void AddSectionCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With any other DataContext the handler returns without setting CanExecute, so it
            // stays false and the command stays disabled.
            if (!(DataContext is TestVacuumTask context))
                return;
            e.CanExecute = context.ProcessingManager.Sections.Count < 4;
        }

        private void AddSectionCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is TestVacuumTask context))
                return;
            // Names follow the count: with two sections, the new one gets the Section resource
            // text followed by " 3".
            context.ProcessingManager.Sections.Add(new ProcessingSection { Name = $"{Properties.Resources.Section} {context.ProcessingManager.Sections.Count + 1}" });
        }

        private void DeleteSectionCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!(DataContext is TestVacuumTask context))
                return;
            e.CanExecute = context.ProcessingManager.Sections.Count > 0;
        }

        private void DeleteSectionCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is TestVacuumTask context))
                return;
            // Deletion always takes the last section. Its CanExecute blocks the empty case, where
            // RemoveAt(-1) would throw.
            context.ProcessingManager.Sections.RemoveAt(context.ProcessingManager.Sections.Count - 1);
        }

        private void PreviewDragEnter(object sender, DragEventArgs e)
        {
            // Marking the tunneling drag-enter as handled keeps it from later handlers on the
            // route that ignore handled events.
            e.Handled = true;
        }

        private void LoadFromFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is TestVacuumTask context))
                return;
            var dlg = new Microsoft.Win32.OpenFileDialog();
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                try
                {
                    // A successful load replaces the ProcessingManager object as a whole rather
                    // than merging into the existing one.
                    context.ProcessingManager = Serializer.DeserializeFromFile<ProcessingManager>(dlg.FileName);
                }
                catch (Exception)
                {
                }
            }
        }

        private void SaveToFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is TestVacuumTask context))
                return;
            var dlg = new Microsoft.Win32.SaveFileDialog();
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                // A file that fails to save is reported to the user.
                try
                {
                    Serializer.SerializeToFile(context.ProcessingManager, dlg.FileName);
                }
                catch (Exception ex)
                {
                    MessageHelper.ShowMessage(ex.Message, Ph.P());
                }
            }
        }
    }

    internal class OffsetToMarginConverter : ConverterBase<OffsetToMarginConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value sets only the left margin; for example, 40 gives Thickness(40, 0, 0, 0).
            return new Thickness(System.Convert.ToDouble(value), 0.0, 0.0, 0.0);
        }
    }

    internal class OffsetToWidthConverter : ConverterBase<OffsetToWidthConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Subtracts a fixed 13 without clamping, so 100 gives 87 and an offset under 13 gives
            // a negative width.
            return System.Convert.ToDouble(value) - 13.0;
        }
    }
}
