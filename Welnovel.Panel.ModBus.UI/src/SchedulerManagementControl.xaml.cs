/*
 * Edits the scheduler list of a SchedulerManagementParam read from DataContext. Files are added
 * through an open dialog and rows are removed by their delete buttons, with each file getting a
 * numeric index. The class is the XAML settings view and its factory, while the value view is a
 * TextBlock bound to SchedulerIndex.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.Panel.ModBus.ModBusParams;
using Welnovel.Panel.UI.Common.Helpers;
using Microsoft.Win32;

namespace Welnovel.Panel.ModBus.UI.UserControls
{
    public partial class SchedulerManagementControl : IModBusParamControl
    {
        private const string SchedulerFileExtension = ".sch";

        public SchedulerManagementControl()
        {
            InitializeComponent();
        }

        public Type ParamType
        {
            get { return typeof(SchedulerManagementParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new SchedulerManagementControl();
        }

        public FrameworkElement GetValaueControl()
        {
            var res = new TextBlock();
            res.SetBinding(TextBlock.TextProperty, new Binding("SchedulerIndex"));
            return res;
        }

        /// <summary>
        /// A cancelled dialog adds nothing, and so does a path already in the list by exact string
        /// match. Otherwise the file is appended with the lowest free index.
        /// </summary>
        private void ButtonAddClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            if (!ShowFileDialog(dialog))
                return;

            if (Param.Schedulers.FirstOrDefault(i => i.File==dialog.FileName) != null)
                return;

            Param.Schedulers.Add(new SchedulerItem(){Index = GetFreeIndex(), File = dialog.FileName});
        }

        /// <summary>
        /// Scans upward from 0 for the first index that no item uses. With 0, 1 and 3 taken, it
        /// returns 2.
        /// </summary>
        private short GetFreeIndex()
        {
            for (short i = 0; i < short.MaxValue; ++i)
            {
                if( Param.Schedulers.FirstOrDefault(item => item.Index == i) == null)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, so comparing with true treats both false and null as
        /// no selection.
        /// </summary>
        private static bool ShowFileDialog(Microsoft.Win32.FileDialog dialog)
        {
            dialog.DefaultExt = SchedulerFileExtension;
            dialog.Filter = String.Format("TaskManager files files (*{0})|*{0}|All files (*.*)|*.*", SchedulerFileExtension);
            return dialog.ShowDialog(PanelMainWindowHelper.MainWindow) == true;
        }

        private SchedulerManagementParam Param
        {
            get { return DataContext as SchedulerManagementParam; }
        }

        /// <summary>
        /// Each row's button inherits its SchedulerItem as DataContext, which is how the handler
        /// finds the item to remove.
        /// </summary>
        private void ButtonDeleteClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            var schedulerItem = button.DataContext as SchedulerItem;
            if (schedulerItem == null)
                return;

            Param.Schedulers.Remove(schedulerItem);
        }
    }
}
