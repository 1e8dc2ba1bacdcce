/*
 * Lists the processes of the bound chromatogram and lets the user add, remove, reorder and open
 * them. When DataContext changes, Init runs once to store the view and build the context menu, and
 * then the ChromatogramBind is bound. Each Changed event rebuilds a filtered ListCollectionView
 * over the chromatogram's Processes and moves the CollectionChanged subscription to that
 * collection. Add and remove both ask ProcessesUtilsGui first whether a change is allowed, then
 * edit the unfiltered collection. ProcessesUtils.Order limits which processes may be removed or
 * dragged and where they may be dropped. A recompiled custom process that is selected is removed
 * and then added again.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.Processing
{
    public partial class Processing : IAnalytic31RefreshControl, IAnalytic31ViewControl, INotifyPropertyChanged
    {
        /// <summary>
        /// _processes is the filtered view given to bindings and the list box; _originalProcesses
        /// is the unfiltered chromatogram collection it wraps, kept so it can be unsubscribed and
        /// edited.
        /// </summary>
        private ListCollectionView _processes;
        private Processes _originalProcesses;
        private IAnalytic31View _view;
        /// <summary>
        /// Makes Init act only for the first data context.
        /// </summary>
        private bool _isInit;

        private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();

        public Processing()
        {
            InitializeComponent();
            CreateCommands();

            // Changed is attached to the instance stored here, the same one Bind is later called
            // on.
            _chromatogramBind = new ChromatogramBind();
            _chromatogramBind.Changed += ChromatogramBindChanged;
        }

        public ListCollectionView Processes
        {
            get { return _processes; }
            private set { _processes = value; OnPropertyChanged("Processes"); }
        }

        /// <summary>
        /// The subscription to the CustomProgramming singleton is made at the first Changed event;
        /// removing the handler before adding it keeps it from being attached twice.
        /// </summary>
        private bool NeedSubscribe = true;

        private void ChromatogramBindChanged(object obj, string name)
        {
            if (NeedSubscribe)
            {
                CustomProgramming.Instance.CustomProcessWasCompiled -= OnCustomProcessWasCompiled;
                CustomProgramming.Instance.CustomProcessWasCompiled += OnCustomProcessWasCompiled;

                NeedSubscribe = false;
            }

            Refresh(_chromatogramBind.Chromatogram);
        }

        private void Refresh(Chromatogram.Model.Chromatogram chromatogram)
        {
            // Detaches from the previous collection so that a replaced chromatogram no longer
            // drives the selection here.
            if (_originalProcesses != null)
                _originalProcesses.CollectionChanged -= ProcessesCollectionChanged;

            _originalProcesses = chromatogram == null ? null : chromatogram.Processes;
            // Processes becomes null when there is no chromatogram or no process collection; the
            // setter raises PropertyChanged so bindings pick up the new view.
            Processes = _originalProcesses != null
                            ? new ListCollectionView(_originalProcesses) {Filter = Filter}
                            : null;

            if (_originalProcesses != null)
                _originalProcesses.CollectionChanged += ProcessesCollectionChanged;
        }

        /// <summary>
        /// Hides items that are not Process, report processes and processes whose plugin use is
        /// Hidden; processes that FindProcess does not know stay visible.
        /// </summary>
        private bool Filter(object obj)
        {
            var process = obj as Process;

            if (process == null)
                return false;

            if (ProcessesUtils.IsReportProcess(process.Id))
                return false;

            var p = ProcessesUtils.FindProcess(process.Id);
            return p == null || p.Use != PluginUse.Hidden;
        }

        private void ProcessesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Processes is the filtered view, so this selects the first visible process when the
            // collection changes and nothing is selected yet.
            if (_listBox.SelectedIndex < 0 && Processes.Count > 0)
                _listBox.SelectedIndex = 0;
        }

        private void UserControlDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
                return;

            // Init runs before Bind, so the view and context menu are already set when the first
            // Changed event arrives.
            Init(DataContext as IAnalytic31View);
            _chromatogramBind.Bind(DataContext);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Refresh()
        {
            // Clearing and then restoring the index forces selection-bound content to update even
            // though the index ends unchanged, for example 2 → -1 → 2.
            var index = _listBox.SelectedIndex;
            _listBox.SelectedIndex = -1;
            _listBox.SelectedIndex = index;
        }

        private void ListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_view == null)
                return;

            var selectedProcess = _listBox.SelectedItem as Process;
            if (selectedProcess == null)
                return;

            // Only processes whose id matches one in CustomProgramming.CustomProcesses open the
            // program editor; the id is passed to the view's "ShowProgramEditor" command.
            var customProcessToShowProgramEditor =
                CustomProgramming.Instance.CustomProcesses.FirstOrDefault(a => a.Id == selectedProcess.Id);

            if (customProcessToShowProgramEditor == null)
                return;

            var command = _view.GetValue("ShowProgramEditor") as IAnalytic31Command;
            if (command == null)
                return;

            command.Execute(customProcessToShowProgramEditor.Id);
        }

        private void CreateCommands()
        {
            // The process id arrives as the command parameter; the command is enabled only while a
            // chromatogram is bound.
            AddProcess = Analytic31Command.CreateCommand(
                a => AddProcessExecute(a as string),
                AddProcessCanExecute,
                null, default(Analytic31CommandType));

            RemoveProcess = Analytic31Command.CreateCommand(
                _ => RemoveProcessExecute(),
                _ => RemoveProcessCanExecute(),
                (Brush)Resources["MinusBtnIcon"], (Brush)Resources["MinusBtnDisabledIcon"],
                Welnovel.Analytic31.UserControls.Properties.Resources.Processing_CreateCommands_Удалить_выделенный_процесс);
        }

        /// <summary>
        /// Reacts only when the compiled id belongs to the selected process. That process is
        /// removed and then added again unless its plugin is found with a Use other than Main or
        /// Custom. For example, a plugin now marked Hidden stays removed, while an unknown plugin
        /// is added again.
        /// </summary>
        private void OnCustomProcessWasCompiled(string id)
        {
            var currentProcess = _listBox.SelectedItem as Process;

            if (currentProcess == null || currentProcess.Id != id)
                return;

            RemoveProcess.Execute(null);
            var plugin = ProcessesUtils.FindProcess(id);

            if (plugin != null && plugin.Use != PluginUse.Main && plugin.Use != PluginUse.Custom)
                return;

            AddProcess.Execute(id);
        }

        public IAnalytic31Command AddProcess { get; private set; }

        private bool AddProcessCanExecute(object o)
        {
            return _chromatogramBind.Chromatogram != null;
        }

        private static bool IsChangeProcessDenied()
        {
            // A non-null message means the change is refused; the message is shown in a
            // self-closing warning.
            var message = ProcessesUtilsGui.CallCanChangeProcessDelegate();
            if (message != null)
            {
                GuiUtils.ShowAutoCloseWarningMessageBox(message);
                return true;
            }

            return false;
        }

        private void AddProcessExecute(string processId)
        {
            if (IsChangeProcessDenied())
                return;

            var processes = _originalProcesses;

            if (String.IsNullOrEmpty(processId) || processes == null)
                return;

            // Formula calculation processes are inserted at the end of the visible list; all
            // others go at the selected index.
            var process = ProcessesUtils.AddProcess(processId, processes,
                                                    ProcessesUtils.IsFormulaCalcProcess(processId) ? _listBox.Items.Count : _listBox.SelectedIndex);

            // The view is told about the new id before the process is initialised and selected.
            var dataContext = DataContext as IAnalytic31View;
            if (dataContext != null)
                dataContext.ProcessIsAdded(processId);

            ProcessesUtils.InitProcess(process);
            _listBox.SelectedItem = process;
        }

        private void Init(IAnalytic31View analytic31View)
        {
            if (_isInit)
                return;

            _isInit = true;
            _view = analytic31View;

            CreateContextMenu(analytic31View);
        }

        private void CreateContextMenu(IAnalytic31View analytic31View)
        {
            // Menu order is the view's default process command, a separator, remove, a separator,
            // then the process entries FillQueueProcess builds around AddProcess.
            var contextMenu = UserControlClasses.CreateContextMenu();

            var defaultProcessCreateCommand = analytic31View.GetValue("ProcessByDefault") as ICommand;
            contextMenu.Items.Add(CreateMenuItem(defaultProcessCreateCommand));
            contextMenu.Items.Add(new System.Windows.Controls.Separator());
            contextMenu.Items.Add(CreateMenuItem(RemoveProcess));
            contextMenu.Items.Add(new System.Windows.Controls.Separator());

            var menues = new System.Collections.Generic.List<object>();
            ProcessesUtilsGui.FillQueueProcess(menues, AddProcess);

            foreach (var t in menues)
            {
                contextMenu.Items.Add(t);
            }

            _listBox.ContextMenu = contextMenu;
        }

        private System.Windows.Controls.MenuItem CreateMenuItem(ICommand command)
        {
            var result = new System.Windows.Controls.MenuItem { Command = command };
            UserControlClasses.SetupMenuItem(result);
            return result;
        }

        public IAnalytic31Command RemoveProcess { get; private set; }

        /// <summary>
        /// The Delete routed command uses the same enable rule and action as RemoveProcess.
        /// </summary>
        private void CommandBindingDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = RemoveProcessCanExecute();
        }

        private void CommandBindingDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RemoveProcessExecute();
        }

        private bool RemoveProcessCanExecute()
        {
            var selectedProcess = _listBox.SelectedItem as Process;
            if (selectedProcess == null)
                return false;

            // Only processes whose Order is zero or negative may be removed; the same rule gates
            // dragging.
            return ProcessesUtils.Order(selectedProcess.Id) <= 0;
        }

        private void RemoveProcessExecute()
        {
            if (IsChangeProcessDenied())
                return;

            var selectedIndex = _listBox.SelectedIndex;

            var processes = _originalProcesses;

            if (processes == null)
                return;

            if (selectedIndex < 0 || !processes.Any())
                return;

            // The process is cleared before it is taken out of the collection.
            ProcessesUtils.ClearProcess(_listBox.SelectedItem as Process);
            // Removing through the view uses the selected view index, which the view maps to the
            // matching item in the unfiltered collection.
            Processes.RemoveAt(selectedIndex);
            _listBox.SelectedItem = processes.FirstOrDefault();
        }

        private void CheckAllowDrag(object sender, ThirdPartyClasses.DragDropListEventArgs e)
        {
            // Dragging uses the same Order rule as removal.
            e.CanDo = e.DragItem != null && ProcessesUtils.Order(((Process)e.DragItem).Id) <= 0;
        }

        private void CheckAllowDrop(object sender, ThirdPartyClasses.DragDropListEventArgs e)
        {
            var processes = _originalProcesses;

            if (processes == null)
                return;

            var index = e.InsertPosition;
            var dragProcess = (Process)e.DragItem;

            // An insert position past the end of the view is rejected.
            if (index <= Processes.Count)
            {
                // Orders are compared by magnitude. Order 0 may be dropped anywhere; any other
                // order must lie between its neighbours' orders. Example: order -3 dropped between
                // orders 2 and 5 passes because 2 ≤ 3 ≤ 5, but between 4 and 5 it fails.
                var dragIndex = Math.Abs(ProcessesUtils.Order(dragProcess.Id));

                // InsertPosition indexes the filtered view, the same one the bound check above uses.
                var prevIndex = index > 0 ? Math.Abs(ProcessesUtils.Order(((Process)Processes.GetItemAt(index - 1)).Id)) : 0;
                // At the end of the list the next bound is the dragged order itself, and at the
                // start the previous bound is 0, so only one side is checked there.
                var nextIndex = index < Processes.Count
                                    ? Math.Abs(ProcessesUtils.Order(((Process)Processes.GetItemAt(index)).Id))
                                    : dragIndex;

                e.CanDo = dragIndex == 0 || prevIndex <= dragIndex && dragIndex <= nextIndex;
            }
            else
            {
                e.CanDo = false;
            }

            e.Handled = true;
        }

        private void DropComplited(object sender, ThirdPartyClasses.DragDropListEventArgs e)
        {
            // After the drop the moved process stays selected.
            _listBox.SelectedItem = e.DragItem;
        }
    }
}
