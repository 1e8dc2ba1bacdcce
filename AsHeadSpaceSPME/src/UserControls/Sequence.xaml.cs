/*
 * Lists the vials of an SPME model in a DataGrid and lets the user add and remove them. The
 * control watches the model's method list and each method's Name and HaveError changes. On these
 * it clears the cached MethodIDs list and refreshes the grid's view, so bindings re-read method
 * ids and names. The grid's read-only state is bound to IsReadOnly, which follows IsExecuted and
 * IsPaused. Alt-clicking a row opens that vial's method in the Mode control held by SPMECommands.
 * MethodIdTo turns a method id into its name through the model of SPMECommands.Sequence.
 */
namespace AsHeadSpaceSPME.UserControls {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Welnovel.Controls.Common;
    using Welnovel.Converter.Common.Extension;
    using Welnovel.Panel.Periphery.ASCommon;
    using ASCommon.Classes;
    using Welnovel.Panel.Periphery.Common;
    using Welnovel.Panel.Periphery.Common.Ui.UserControls;

    /// <summary>
    /// Interaction logic for Sequence.xaml
    /// </summary>
    public partial class Sequence : IControl, INotifyPropertyChanged, IPausedControl {
        #region methods

        public Sequence() {
            InitializeComponent();
            _dGrid = seq.SequenceDataGrid;
            // The inner DataGrid of seq is bound one-way to IsReadOnly; it updates because
            // IsExecuted and IsPaused raise IsReadOnly along with their own names.
            var b = new Binding(IsReadOnlyStr) { Source = this, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            BindingOperations.SetBinding(_dGrid, DataGrid.IsReadOnlyProperty, b);
            Commands = new ASCommands(SPMECommands.AddVial, SPMECommands.RemoveVial);
        }

        #endregion

        #region properties

        public SPMEModel Model {
            get { return model; }
            set {
                model = value;
                // Subscriptions are made before MethodIDs is cleared and raised, and Model is
                // raised last.
                SubscribeAllMethods();
                DoMethodsChangeAction();
                OnPropertyChanged("Model");
            }
        }

        private void SubscribeAllMethods() {
            if (Model == null) return;
            var innerM = (BasePropertyChanged)Model;
            // Removing before adding keeps exactly one handler per event when the same model is
            // assigned again; the cast throws if the model is not a BasePropertyChanged.
            innerM.PropertyChanged -= ModelPropertyChanged;
            innerM.PropertyChanged += ModelPropertyChanged;
            Model.Methods.CollectionChanged -= MethodsCollectionChanged;
            Model.Methods.CollectionChanged += MethodsCollectionChanged;
            Subscribe();
        }

        private void MethodsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            DoMethodsChangeAction();
            Subscribe();
            // After a removal the view is refreshed so rows whose method id no longer matches are
            // redrawn.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                AsyncRefresh();
        }

        private void Subscribe() {
            // Runs after every collection change so newly added methods are hooked; the
            // remove-then-add pair stops existing methods from getting a second handler.
            foreach (var method in Model.Methods) {
                var innerM = (BasePropertyChanged)method;
                innerM.PropertyChanged -= TDSMethodPropertyChanged;
                innerM.PropertyChanged += TDSMethodPropertyChanged;
            }
        }

        private void TDSMethodPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // A rename only needs the grid redrawn; a HaveError change also rebuilds the cached
            // method ids.
            if (e.PropertyName == "Name") AsyncRefresh();
            else if (e.PropertyName == "HaveError") {
                DoMethodsChangeAction();
                AsyncRefresh();
            }
        }

        private void AsyncRefresh() {
            // Events may arrive off the UI thread, so in that case the refresh is queued onto
            // ASStatic.Dispatcher instead of touching the grid directly.
            if (!ASStatic.Dispatcher.CheckAccess())
                ASStatic.Dispatcher.BeginInvoke(new System.Action(Refresh));
            else
                Refresh();
        }

        private void Refresh() {
            // Pending edits are cancelled first because refreshing a collection view during an
            // edit transaction throws InvalidOperationException; the two calls close the cell edit
            // and then the row edit.
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();

            var chef = CollectionViewSource.GetDefaultView(_dGrid.ItemsSource);
            if (chef != null)
                chef.Refresh();
        }

        private void DoMethodsChangeAction() {
            if (Model == null) return;
            // Clearing the cache and raising MethodIDs makes bindings call the getter again, which
            // rebuilds the list from the current methods.
            _methodsIDs = null;
            OnPropertyChanged("MethodIDs");
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
        }

        #endregion

        private SPMEModel model;
        private readonly DataGrid _dGrid;

        #region IControl

        public IEnumerable<IPluginCommand> Commands { get; private set; }

        public FrameworkElement Control {
            get { return this; }
        }

        public string Title {
            get { return Properties.Resources.Sequence_Title_Анализы; }
        }

        public Brush TitleForeground { get { return null; } }

        public bool IsActive {
            get { return _isActive; }
            set {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public void Inform(ControlEvent ev) {
        }

        public void SetModel<T>(ASBaseModel<T> model) where T : ASStage {
            Model = model as SPMEModel;
        }
        #endregion

        #region IPeripheryMethodDataControl

        private bool _isExecuted;
        private bool _isPaused;
        private const string IsReadOnlyStr = "IsReadOnly";

        public bool IsExecuted {
            get { return _isExecuted; }
            set {
                _isExecuted = value;
                OnPropertyChanged("IsExecuted", IsReadOnlyStr);
            }
        }

        public void ChromConfigChanged() {
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>Событие PropertyChanged (свойство изменилось).</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Уведомляет всех подписчиков о том, что изменилось
        /// значение указанного свойства.
        /// </summary>
        /// <param name="propertyNames">Имя свойства.</param>
        protected void OnPropertyChanged(params string[] propertyNames) {
            PropertyChangedEventHandler e = PropertyChanged;
            if (e != null) {
                // With no names, one event with a null name tells WPF that all properties changed;
                // otherwise one event is raised per name, as IsExecuted and IsPaused do for
                // IsReadOnly.
                if (propertyNames == null || !propertyNames.Any()) e(this, new PropertyChangedEventArgs(null));
                else {
                    foreach (string name in propertyNames)
                        e(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        #endregion

        #region IPausedControl

        public bool IsPaused {
            get { return _isPaused; }
            set {
                _isPaused = value;
                OnPropertyChanged("IsPaused", IsReadOnlyStr);
            }
        }

        public bool IsReadOnly {
            // Editing is blocked only while the run is executing and not paused: executed and
            // paused gives false, so a paused run can be edited.
            get { return _isExecuted && !_isPaused; }
        }

        private bool _isActive;

        #endregion

        public IEnumerable<string> MethodIDs {
            get {
                if (Model == null) return null;
                // The list is built lazily and cached until DoMethodsChangeAction clears it. It
                // holds each method id in order followed by one fixed id, so two methods give
                // three entries.
                if (_methodsIDs == null) {
                    var result = Model.Methods.Select(asMethod => asMethod.Id).ToList();
                    result.Add("{72C7DF84-F28D-4AA4-9629-3FDD7DB93AE9}");
                    _methodsIDs = result;
                }
                return _methodsIDs;
            }
        }

        private IEnumerable<string> _methodsIDs;

        #region remove vial command.

        public bool RemoveVialCanExecute(object param) {
            // Removal is refused while executing or when the grid has no rows.
            return _dGrid != null && !_isExecuted && _dGrid.Items.Count > 0;
        }

        public void RemoveVialExecuted(object param) {
            // Чтобы закрыть едит ячейку если она осталась открытой.
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();
            // Selected items are copied first because removing vials would change SelectedItems
            // while it is being enumerated; with nothing selected, the last vial is removed.
            var cache = new List<object>();
            var model = Model;
            if (_dGrid.SelectedItems == null || _dGrid.SelectedItems.Count == 0)
                cache.Add(model.Vials.Last());
            else
                cache.AddRange(_dGrid.SelectedItems.Cast<object>());
            foreach (object o in cache)
                model.Vials.Remove(o as SPMEVial);
        }
        #endregion

        #region Vial command

        public bool AddVialCanExecute(object param) {
            return Model != null;
        }

        public void AddVialExecuted(object param) {
            // Committing the pending cell edit and then the row edit makes the last vial's values
            // current before they are copied.
            _dGrid.CommitEdit();
            _dGrid.CommitEdit();
            var newVialParameter = Model.Vials.LastOrDefault();
            var host = ASStatic.Host;
            var method = Model.Methods.FirstOrDefault();
            var methodId = string.Empty;
            if (method != null)
                methodId = method.Id;
            // A new vial copies the method id of the last vial and, through NewSampleInfoEx, its
            // sample info. In an empty list the vial gets fresh sample info and the first method's
            // id, or an empty id when there are no methods.
            var newVial = !Utils.IsNull(newVialParameter)
                ? new SPMEVial { VialNumber = GetFreeVialNumber(), SampleInfo = ASStatic.NewSampleInfoEx(host, newVialParameter.SampleInfo), MethodId = newVialParameter.MethodId }
                : new SPMEVial { VialNumber = GetFreeVialNumber(), SampleInfo = host.NewSampleInfo(), MethodId = methodId };
            Model.Vials.Add(newVial);
            _dGrid.SelectedItem = newVial;
        }

        private int GetFreeVialNumber() {
            // Candidate numbers run from 1 to CountVials, and each used number is removed; the
            // lowest one left is returned, or 1 when all are taken. With CountVials 4 and vials 1,
            // 2 and 4, the result is 3.
            var max = ASStatic.Config.CountVials;
            var freeNumbers = new List<int>(max);
            for (int i = 0; i < max; i++)
                freeNumbers.Add(i + 1);
            var result = freeNumbers.First();
            foreach (var vial in Model.Vials) {
                freeNumbers.Remove(vial.VialNumber);
            }
            return freeNumbers.Any() ? freeNumbers.First() : result;
        }

        #endregion

        private void CellPreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // Only Alt+click is handled; marking it handled keeps the DataGrid from processing
            // this click itself.
            if (!(Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftAlt))) return;
            e.Handled = true;

            _dGrid.CancelEdit();
            _dGrid.CancelEdit();

            var dataGridRow = ((UIElement)sender).FindVisualParent<DataGridRow>();
            if (dataGridRow != null) {
                // Clears other selected rows so only the clicked row is selected.
                _dGrid.SelectedItems.Clear();
                dataGridRow.IsSelected = true;
            }

            var vial = _dGrid.SelectedItem as ASMethodVial;
            if (vial == null) return;

            // Setting null first makes the second assignment a real change, so selection
            // notifications fire even when the vial was already selected.
            _dGrid.SelectedItem = null;
            _dGrid.SelectedItem = vial;

            // Nothing to open if no method has this vial's id, for instance the extra fixed id in
            // MethodIDs.
            var method = Model.Methods.FirstOrDefault(a => a.Id == vial.MethodId);
            if (method == null) return;
            // Shows the vial's method in the Mode control; activation is queued on the dispatcher
            // so it runs after the current mouse event has been processed.
            SPMECommands.Mode.Method = method;

            ASStatic.Dispatcher.BeginInvoke(new System.Action(() => {
                SPMECommands.Mode.IsActive = true;
            }));
        }
    }

    public class MethodIdTo : IValueConverter, IMultiValueConverter {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// For a string target, this returns the name of the method with this id in
        /// SPMECommands.Sequence's model, or a fixed create-new prompt when no method matches.
        /// Other target types get DoNothing. Any exception, such as one from a null Sequence or
        /// Model, yields "&lt;Error&gt;".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            try {
                var id = value as string;
                var method = SPMECommands.Sequence.Model.Methods.FirstOrDefault(a => a.Id == id);
                if (targetType == typeof(string)) return method == null ? "Создать новый..." : method.Name;
                return Binding.DoNothing;
            }
            catch (Exception) {
                return "<Error>";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Neither ConvertBack form is supported, so a binding that writes back through this
            // converter throws.
            throw new NotSupportedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // A null or empty array gives DoNothing; otherwise only the first value is converted,
            // by the single-value overload.
            if (values == null) return Binding.DoNothing;
            if (values.Length < 1) return Binding.DoNothing;
            return Convert(values[0], targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
        #endregion
    }
}
