/*
 * Pairs the Processing list with a menu button of processes to add, each wired to the inner list's
 * AddProcess command. Setup runs on the first data context that is an IAnalytic31View and then
 * detaches itself from DataContextChanged. Changes to CustomProgramming's process collection and
 * every compiled custom process rebuild the menu.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.Processing
{
    /// <summary>
    /// Логика взаимодействия для ProcessingEx.xaml
    /// </summary>
    public partial class ProcessingEx : IAnalytic31RefreshControl, IAnalytic31ViewControl
    {
        public ProcessingEx()
        {
            InitializeComponent();
        }

        private void UserControlDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var a31View = this.DataContext as IAnalytic31View;
            if (a31View == null)
                return;

            ProcessesUtilsGui.FillQueueProcess(btnMenu.MenuItems, processing.AddProcess);

            DataContextChanged -= UserControlDataContextChanged;

            // Removing each handler before adding it keeps the singleton from holding two
            // subscriptions to this control.
            CustomProgramming.Instance.Processes.CollectionChanged -= Processes_CollectionChanged;
            CustomProgramming.Instance.Processes.CollectionChanged += Processes_CollectionChanged;

            CustomProgramming.Instance.CustomProcessWasCompiled -= Instance_CustomProcessWasCompiled;
            CustomProgramming.Instance.CustomProcessWasCompiled += Instance_CustomProcessWasCompiled;
        }

        private void Instance_CustomProcessWasCompiled(string obj)
        {
            RefreshMenus();
        }

        private void Processes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshMenus();
        }

        private void RefreshMenus()
        {
            // The menu is emptied before refilling so entries are not duplicated; RefreshMenuItems
            // then updates the displayed menu.
            btnMenu.MenuItems.Clear();
            ProcessesUtilsGui.FillQueueProcess(btnMenu.MenuItems, processing.AddProcess);
            btnMenu.RefreshMenuItems();
        }

        public void Refresh()
        {
            // Refreshing passes through to the inner list, which re-applies its current selection.
            processing.Refresh();
        }
    }
}
