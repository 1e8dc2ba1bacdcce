/*
 * Holds a count-to-visibility converter and a WPF control that lists the model's vials in a data
 * grid. Setting Model moves the change subscriptions from the old model and its methods to the new
 * ones, then clears the cached method ID list so that bindings rebuild it. The grid's IsReadOnly
 * is bound to this control's IsReadOnly, which is true while a run is executing and not paused.
 * Changing either flag cancels any pending grid edit. The commands add and remove vials, and an
 * Alt+click on a cell opens that vial's method in the shared Mode control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.Properties;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui.UserControls;
using Welnovel.Panel.Periphery.ASHeadSpace;
using global::ASCommon.Classes;

using Keyboard = System.Windows.Input.Keyboard;
using Key = System.Windows.Input.Key;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

namespace Welnovel.Panel.Periphery.AS2M.UserControls
{
    public class CountToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Example: 2 gives Visible; 1 or 0 gives Collapsed. A value that is not a boxed
                // int, or is null, makes the cast throw, and the catch returns Binding.DoNothing.
                return (int)value > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {

                return Binding.DoNothing; ;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the value unchanged.
            return value;
        }
    }

    /// <summary>
    /// Логика взаимодействия для Sequence.xaml
    /// </summary>
    public partial class Sequence : IControl, INotifyPropertyChanged, IPausedControl
    {
        private AS2Model _model;
        private readonly DataGrid _dGrid;
        /// <summary>
        /// Cache for MethodIDs; DoMethodsChangeAction sets it to null.
        /// </summary>
        private IEnumerable<string> _methodsIDs;
        private bool _isExecuted;
        private bool _isPaused;
        /// <summary>
        /// Used both as the binding path and as the change-notification name, so it must match the
        /// IsReadOnly property's name.
        /// </summary>
        private const string IsReadOnlyStr = "IsReadOnly";

        public AS2Model Model
        {
            get { return _model; }
            set
            {
                // Unsubscribing happens while _model still holds the old model; only then is the
                // new one stored and subscribed.
                UnSubscribeAllMethods();
                _model = value;
                SubscribeAllMethods();
                DoMethodsChangeAction();
                OnPropertyChanged(nameof(Model));
            }
        }

        [Localizable(false)]
        public Sequence()
        {
            InitializeComponent();

            _dGrid = seq.SequenceDataGrid;
            // OneWay: the grid follows this control's IsReadOnly and never writes it back.
            var isReadOnlyBinding = new Binding(IsReadOnlyStr)
                                    {
                                        Source = this,
                                        Mode = BindingMode.OneWay,
                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                    };

            BindingOperations.SetBinding(_dGrid, DataGrid.IsReadOnlyProperty, isReadOnlyBinding);

            // Passes the Alt+click handler below to DataGridSingleClickEditBehavior.
            DataGridSingleClickEditBehavior.CellPreviewMouseDown = CellPreviewMouseDown;

            // If the grid has a Collect column, it is made read-only.
            var colComm = seq.Columns.OfType<IPassportColumn>().FirstOrDefault(a => a.ColumnType == ColumnType.Collect);
            if (colComm != null)
                ((DataGridColumn)colComm).IsReadOnly = true;

            Commands = new ASCommands(
              AS2MCommands.AddVial,
              AS2MCommands.RemoveVial,
              AS2MCommands.CompileToClipboard,
              AS2MCommands.ModelToClipboard,
              AS2MCommands.ModelFromClipboard
            );
        }

        public IEnumerable<string> MethodIDs
        {
            get
            {
                // Null when there is no model. Otherwise the list is built once: the method IDs in
                // model order, followed by one fixed extra ID.
                if (Model == null) return null;
                if (_methodsIDs == null)
                {
                    var lst = Model.Methods.Select(asMethod => asMethod.Id).ToList();
                    lst.Add("{E9926CBE-7837-428F-87C1-E758D3DE69A4}");
                    _methodsIDs = lst;
                }
                return _methodsIDs;
            }
        }

        #region Подписаться и отписаться на изменения комбида с методами
        private void UnSubscribeAllMethods()
        {
            if (Model == null) return;

            Model.PropertyChanged -= ModelPropertyChanged;
            Model.Methods.CollectionChanged -= MethodsCollectionChanged;

            UnSubscribe();
        }
        private void SubscribeAllMethods()
        {
            if (Model == null) return;

            // Removing before adding keeps one handler per event when this runs again for the same
            // model.
            Model.PropertyChanged -= ModelPropertyChanged;
            Model.PropertyChanged += ModelPropertyChanged;

            Model.Methods.CollectionChanged -= MethodsCollectionChanged;
            Model.Methods.CollectionChanged += MethodsCollectionChanged;
            Subscribe();
        }
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Model.HaveVialNumberError))
                OnPropertyChanged(nameof(TitleForeground));
        }

        private void Subscribe()
        {
            // The caller must ensure Model is not null. Running again after the collection changes
            // attaches handlers to new methods without doubling them on the existing ones.
            foreach (AS2MMethod asMethod in Model.Methods)
            {
                var bpChaged = asMethod;
                bpChaged.PropertyChanged -= AsMethodPropertyChanged;
                bpChaged.PropertyChanged += AsMethodPropertyChanged;
            }
        }

        private void UnSubscribe()
        {
            if (Model == null)
                return;

            // ReSharper disable once UseEnumeratorMethodAnalysis
            foreach (AS2MMethod asMethod in Model.Methods)
            {
                var bpChaged = asMethod;
                bpChaged.PropertyChanged -= AsMethodPropertyChanged;
            }
        }

        #endregion

        private void AsyncRefresh()
        {
            // Called from another thread, the refresh is queued on the dispatcher; on the UI
            // thread it runs at once.
            if (!ASStatic.Dispatcher.CheckAccess())
            {
                ASStatic.Dispatcher.BeginInvoke(new Action(Refresh));
                return;
            }
            Refresh();
        }

        private void Refresh()
        {
            // Pending edits are cancelled first, because WPF does not allow a collection view to
            // refresh during an edit transaction.
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();
            var view = CollectionViewSource.GetDefaultView(_dGrid.ItemsSource);
            view?.Refresh();
        }
        private void AsMethodPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A rename only needs the grid redrawn; a HaveError change also resets the method ID
            // list.
            if (e.PropertyName == "Name")
            {
                AsyncRefresh();
                return;
            }

            if (e.PropertyName == "HaveError")
            {
                DoMethodsChangeAction();
                AsyncRefresh();
            }
        }

        private void MethodsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The ID list is reset on every change, and new methods get handlers; the grid is
            // refreshed only on removal.
            DoMethodsChangeAction();
            Subscribe();
            if (e.Action == NotifyCollectionChangedAction.Remove)
                AsyncRefresh();
        }

        private void DoMethodsChangeAction()
        {
            if (Model == null) return;
            // Clearing the cache before the notification makes bindings read a list rebuilt from
            // the current methods.
            _methodsIDs = null;
            OnPropertyChanged(nameof(MethodIDs));
        }

        public IEnumerable<IPluginCommand> Commands { get; private set; }

        public FrameworkElement Control => this;

        public string Title => Properties.Resources.Sequence_Analyzes;

        public Brush TitleForeground =>
          Model == null
            ? ASStatic.NormalForeground
            : (Model.HaveVialNumberError ? ASStatic.ErrorForeground : ASStatic.NormalForeground);

        public bool IsActive { get; set; }

        public void Inform(ControlEvent ev)
        {
        }

        public void SetModel<T>(ASBaseModel<T> model) where T : ASStage
        {
            Model = model as AS2Model;
        }

        public bool IsExecuted
        {
            get { return _isExecuted; }
            set
            {
                _isExecuted = value;
                CancelEdit();
                OnPropertyChanged(nameof(IsExecuted));
                OnPropertyChanged(IsReadOnlyStr);
            }
        }

        /// <summary>
        /// Признак того, что выполнение последовательности методов было приостановлено.
        /// </summary>
        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                _isPaused = value;
                CancelEdit();
                OnPropertyChanged(nameof(IsPaused));
                OnPropertyChanged(IsReadOnlyStr);
            }
        }

        /// <summary>
        /// Признак того, что последовательность запускается на выполнение или выполняется, 
        /// то есть недоступны коммсостояние и возможность удалять виалы.
        /// </summary>
        public bool IsReadOnly
        {
            // Example: executing and paused gives false, so the grid can be edited again while a
            // run is paused.
            get { return _isExecuted && !_isPaused; }
        }

        public void ChromConfigChanged()
        {
        }

        #region Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Returns the selected vials, or the last vial when nothing is selected. Returns an empty
        /// list when there is no model or no vial. While executing, only vials still in the Wait
        /// state are kept.
        /// </summary>
        private List<AS2MVial> GetVialsForRemove()
        {
            var res = new List<AS2MVial>();
            AS2Model md = Model;
            if (md == null)
                return res;

            try
            {
                if (!md.Vials.Any())
                    return res;
                // With no selection, the last vial is the default target.
                if (_dGrid.SelectedItems == null || _dGrid.SelectedItems.Count == 0)
                    res.Add(md.Vials.Last());
                else
                    res.AddRange(_dGrid.SelectedItems.Cast<AS2MVial>());
            }
            catch (Exception)
            {
                // If reading the selection throws, the result falls back to the last vial, or to
                // nothing.
                res = md.Vials.Any() ? new List<AS2MVial> { md.Vials.Last() } : new List<AS2MVial>();
            }

            if (!IsExecuted)
                return res;

            // Example: during a run, with one waiting vial and one vial in another state selected,
            // only the waiting one is returned.
            return res.Where(a => a.State == AS2MVial.ProcessingState.Wait).ToList();
        }

        private void CancelEdit()
        {
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();
        }

        public void RemoveVialExecuted(object parameter)
        {
            // Pending edits are cancelled before any row is taken out of the grid's source.
            CancelEdit();

            List<AS2MVial> vials = GetVialsForRemove();
            AS2Model md = Model;
            // Each vial is removed by reference from the model's list, and the grid follows the
            // collection.
            foreach (AS2MVial vial in vials)
                md.Vials.Remove(vial);
        }

        public bool RemoveVialCanExecute(object parameter)
        {
            // Disabled while read-only and also when no vial qualifies, for example an empty list
            // or a run with no waiting vial selected.
            return !IsReadOnly && (GetVialsForRemove().Count > 0);
        }

        public void AddVialExecuted(object parameter)
        {
            // The first call commits the current cell and the second the row, so a typed value
            // reaches the model before the new vial is added.
            _dGrid.CommitEdit();
            _dGrid.CommitEdit();

            Model.AddNewVial();
        }

        public bool AddVialCanExecute(object parameter)
        {
            return !IsReadOnly;
        }

        private void CellPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks with either Alt key held are handled here; other clicks keep the grid's
            // normal behaviour.
            if (!Keyboard.IsKeyDown(Key.RightAlt) && !Keyboard.IsKeyDown(Key.LeftAlt))
                return;

            e.Handled = true;
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();

            // The clicked row becomes the only selected row.
            var row = DataGridSingleClickEditBehavior.FindVisualParent<DataGridRow>((UIElement)sender);
            if (row != null)
            {
                _dGrid.SelectedItems.Clear();
                row.IsSelected = true;
            }

            var vial = _dGrid.SelectedItem as ASMethodVial;
            if (vial == null)
                return;

            // Clearing and then setting the selection raises a selection change even when the same
            // vial was already selected.
            _dGrid.SelectedItem = null;
            _dGrid.SelectedItem = vial;

            // Nothing to open if no method has the vial's MethodId.
            var method = Model.Methods.FirstOrDefault(a => a.Id == vial.MethodId);
            if (method == null)
                return;
            // The method is set on the shared Mode control. Activation is queued on the
            // dispatcher, so it runs after the current mouse event is finished.
            AS2MCommands.Mode.Method = method;
            ASStatic.Dispatcher.BeginInvoke(new Action(() =>
            {
                AS2MCommands.Mode.IsActive = true;
            }));
        }

        /// <summary>
        /// Компилировать программу по течении с текущим состоянием модели и положить ее в буфер обмена.
        /// </summary>
        public void CompileToClipboard()
        {
            AS2Model md = Model;
            // Compiles the model's first method. The current vial numbers are cast to byte, which
            // keeps only the low 8 bits, so 300 becomes 44.
            var am = md.GetMethod(0) as AS2MMethod;
            ASStatic.SampleVial = (byte)md.CurrentVial.VialNumber;
            ASStatic.SampleVial2 = (byte)md.CurrentVial.VialNumber2;
            // The compiled program is then copied to the clipboard through the compiler, cast to
            // ASHeadSpaceCompiler; the cast throws if the compiler is another type.
            Compiler.CompileToByteArray(am, true, md.ChannelStart);
            ((ASHeadSpaceCompiler)Compiler.UASComiler).CopyProgToClipboard();
        }
    }
}
