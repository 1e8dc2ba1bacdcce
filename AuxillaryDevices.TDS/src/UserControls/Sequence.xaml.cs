/*
 * WPF control that lists the vials of a TDSModel in a DataGrid and carries out the add and remove
 * vial work invoked through TDSCommands. Assigning Model subscribes to the model, its Methods
 * collection and each method's PropertyChanged. Every subscription removes the handler before
 * adding it, so repeated calls never attach twice. Method changes clear a cached ID list for
 * binding and refresh the grid's view on the UI thread. MethodIdTo turns a vial's method ID into a
 * display name by looking it up in TDSCommands.Sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ASCommon.Classes;
using Welnovel.Controls.Common;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui.UserControls;
using Welnovel.Panel.Periphery.TDS.Classes;

namespace Welnovel.Panel.Periphery.TDS.UserControls
{
    // Inside Welnovel.Panel.* the bare name Utils binds to the namespace Welnovel.Panel.Utils.
    using Utils = Welnovel.Controls.Common.Utils;
    public partial class Sequence : UserControl, IControl, IPluginControl, INotifyPropertyChanged, IPausedControl
    {
        private TDSModel _model;
        /// <summary>
        /// Taken from the inner seq control right after InitializeComponent, so it is set for the
        /// control's whole life.
        /// </summary>
        private readonly DataGrid _dGrid;
        private bool _isActive;
        private bool _isExecuted;
        private bool _isPaused;

        /// <summary>
        /// IsReadOnly is derived from IsExecuted and IsPaused, so a change to either also raises
        /// this name.
        /// </summary>
        private const string IsReadOnlyStr = "IsReadOnly";

        /// <summary>
        /// Cache behind MethodIDs; null means the list is rebuilt on the next read.
        /// </summary>
        private IEnumerable<string> _methodsIDs;

        /// <summary>
        /// The value must not be null, because SubscribeAllMethods dereferences Model straight
        /// away.
        /// </summary>
        public TDSModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                SubscribeAllMethods();
                DoMethodsChangeAction();
                OnPropertyChanged("Model");
            }
        }

        private void SubscribeAllMethods()
        {
            Model.PropertyChanged -= ModelPropertyChanged;
            Model.PropertyChanged += ModelPropertyChanged;

            Model.Methods.CollectionChanged -= MethodsCollectionChanged;
            Model.Methods.CollectionChanged += MethodsCollectionChanged;
            Subscribe();
        }

        /// <summary>
        /// Adds and replacements clear the ID cache and subscribe any new methods. Only a removal
        /// also refreshes the grid's view.
        /// </summary>
        private void MethodsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DoMethodsChangeAction();
            Subscribe();
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                AsyncRefresh();
            }
        }

        private void Subscribe()
        {
            foreach (TDSMethod method in Model.Methods)
            {
                var mHange = (BasePropertyChanged) method;
                mHange.PropertyChanged -= TDSMethodPropertyChanged;
                mHange.PropertyChanged += TDSMethodPropertyChanged;
            }
        }

        /// <summary>
        /// A rename only needs the rows redrawn. A change to HaveError also clears the ID cache so
        /// bound lists are read again.
        /// </summary>
        private void TDSMethodPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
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

        /// <summary>
        /// The grid may only be touched on the dispatcher thread, so calls from other threads are
        /// queued there with BeginInvoke and return at once.
        /// </summary>
        private void AsyncRefresh()
        {
            if (!ASStatic.Dispatcher.CheckAccess())
            {
                ASStatic.Dispatcher.BeginInvoke((Action) Refresh);
                return;
            }
            Refresh();
        }

        /// <summary>
        /// CollectionView.Refresh throws while an edit transaction is open, so pending edits are
        /// cancelled first. The first CancelEdit ends the cell edit and the second ends the row
        /// edit. GetDefaultView returns null when the grid has no ItemsSource.
        /// </summary>
        private void Refresh()
        {
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();//2 раза, сука, нужно
            var mView = System.Windows.Data.CollectionViewSource.GetDefaultView(_dGrid.ItemsSource);
            if (mView != null)
            {
                mView.Refresh();
            }
        }

        /// <summary>
        /// Raising MethodIDs after clearing the cache makes bindings read the property again, which
        /// rebuilds the list.
        /// </summary>
        private void DoMethodsChangeAction()
        {
            if (Model == null)
            {
                return;
            }

            _methodsIDs = null; 
            OnPropertyChanged("MethodIDs");
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public Sequence()
        {
            InitializeComponent();
            _dGrid = seq.SequenceDataGrid;
            // Only the vial commands are offered by this control; the mode commands belong to the
            // Mode control.
            Commands = new ASCommands(new[]{TDSCommands.AddVial, TDSCommands.RemoveVial });
        }

        public IEnumerable<IPluginCommand> Commands { get; private set; }


        public FrameworkElement Control
        {
            get { return this; }
        }


        public string Title
        {
            get
            {
                return Welnovel.Panel.Periphery.TDS.Properties.Resources.Sequence_Analyses;
            }
        }

        public System.Windows.Media.Brush TitleForeground
        {
            get { return null; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public void Inform(ControlEvent ev)
        {
            
        }

        /// <summary>
        /// A model that is not a TDSModel reaches the Model setter as null.
        /// </summary>
        public void SetModel<T>(ASBaseModel<T> model) where T : ASStage
        {
            Model = model as TDSModel;
        }

        public bool IsExecuted
        {
            get { return _isExecuted; }
            set
            {
                _isExecuted = value;
                OnPropertyChanged("IsExecuted", IsReadOnlyStr);
            }
        }

        public void ChromConfigChanged()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no names it raises a single event with a null name, which WPF treats as every
        /// property having changed. Copying the handler to a local keeps the null check and the
        /// calls on the same delegate.
        /// </summary>
        protected void OnPropertyChanged(params string[] propertyNames)
        {
            var mHandler = PropertyChanged;
            if (mHandler == null)
            {
                return;
            }

            if (propertyNames == null || !propertyNames.Any())
            {
                mHandler(this, new PropertyChangedEventArgs(null));
                return;
            }
            foreach (var mPropertyName in propertyNames)
            {
                mHandler(this, new PropertyChangedEventArgs(mPropertyName));
            }
        }

        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                _isPaused = value;
                OnPropertyChanged("IsPaused", IsReadOnlyStr);
            }
        }

        /// <summary>
        /// Editing is blocked only while running and not paused; for example, IsExecuted true with
        /// IsPaused true still allows edits.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isExecuted && !_isPaused; }
        }

        /// <summary>
        /// Built lazily from the IDs of the model's methods in their order, with one fixed ID added
        /// at the end. If no method has that ID, MethodIdTo shows it with the create-new text.
        /// </summary>
        public IEnumerable<string> MethodIDs
        {
            get
            {
                if  (Model == null)
                {
                    return null;
                }
                if (_methodsIDs == null)
                {
                    var mList = Model.Methods.Select(asMethod => asMethod.Id).ToList();
                    mList.Add("{39C25858-3479-477C-B742-476BFC4ABA2E}");
                    _methodsIDs = mList;
                }
                return _methodsIDs;
            }
        }

        public bool RemoveVialCanExecute(Object param){
            // Allowed only while not executed and while the grid shows at least one row.
            return _dGrid != null && !_isExecuted && _dGrid.Items.Count > 0;
        }
        /// <summary>
        /// With nothing selected, the last vial is removed. The selected items are first copied to
        /// a list, because removing vials from the model changes SelectedItems while it would
        /// otherwise be iterated.
        /// </summary>
        public void RemoveVialExecuted(Object param){
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();
            var mVial = new List<object>();
            var mModel = Model;
            if (_dGrid.SelectedItems == null || _dGrid.SelectedItems.Count == 0)
            {
                mVial.Add(mModel.Vials.Last());
            }
            else
            {
                mVial.AddRange(_dGrid.SelectedItems.Cast<Object>());
            }
            foreach (var mO in mVial)
            {
                mModel.Vials.Remove(mO as TDSVial);
            }
        }

        public bool AddVialCanExecute(Object param){
            if (Model == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Both CommitEdit calls come first so that values still being typed in the last row are
        /// stored before that vial's sample info is copied. A new vial copies its sample info from
        /// the last vial through NewSampleInfoEx, or gets a fresh one from the host when the list
        /// is empty. The new row is then selected.
        /// </summary>
        public void AddVialExecuted(Object param){
            _dGrid.CommitEdit();
            _dGrid.CommitEdit();//2 раза, сука, нужно
            var mLast = Model.Vials.LastOrDefault();
            var mHost = ASStatic.Host;
            TDSVial item;
            if (!Utils.IsNull(mLast))
            {
                item = new TDSVial
                {
                    VialNumber = GetFreeVialNumber(),
                    SampleInfo = ASStatic.NewSampleInfoEx(mHost, mLast.SampleInfo)
                };
            }
            else
            {
                item = new TDSVial
                {
                    VialNumber = GetFreeVialNumber(),
                    SampleInfo = mHost.NewSampleInfo()
                };
            }
            Model.Vials.Add(item);
            _dGrid.SelectedItem = item;
        }

        /// <summary>
        /// Returns the lowest number from 1 to CountVials that no vial uses. For example, with
        /// CountVials 4 and vials using 1 and 3, it returns 2. When all numbers are taken it falls
        /// back to 1. CountVials must be at least 1, since First() on an empty list throws.
        /// </summary>
        private int GetFreeVialNumber()
        {
            int mCountVials = ASStatic.Config.CountVials;
            var mList = new List<int>(mCountVials);
            for (int i = 0; i < mCountVials; i++) { mList.Add(i + 1); }
            int mDefValue = mList.First();
            foreach (var mVial in Model.Vials) mList.Remove(mVial.VialNumber);
            if (!mList.Any()) return mDefValue;
            return mList.First();
        }

        /// <summary>
        /// Alt-click on a cell selects only that row and opens its vial's method in the Mode
        /// control. Without Alt the click is left to the grid.
        /// </summary>
        private void CellPreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (!(Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftAlt)))
                return;

            e.Handled = true;
            _dGrid.CancelEdit();
            _dGrid.CancelEdit();//2 раза, сука, нужно
            var mRow = DataGridSingleClickEditBehavior.FindVisualParent<DataGridRow>(sender as UIElement);
            if (mRow != null)
            {
                _dGrid.SelectedItems.Clear();
                mRow.IsSelected = true;
            }

            var mVial = _dGrid.SelectedItem as ASMethodVial;
            if (mVial == null) return;
            // Clearing the selection and setting it again raises the selection change even when
            // the same vial was already selected.
            _dGrid.SelectedItem = null;
            _dGrid.SelectedItem = mVial;
            // Nothing to open if the vial's MethodId names no method of the model.
            var mMethod = Model.Methods.FirstOrDefault(a => a.Id == mVial.MethodId);
            if (mMethod == null) return;
            TDSCommands.Mode.Method = mMethod;
            // Activating through the dispatcher runs it after the current mouse event has been
            // handled.
            ASStatic.Dispatcher.BeginInvoke(new Action(() => TDSCommands.Mode.IsActive = true));
        }
    }

    /// <summary>
    /// One-way converter from a method ID to a display name. For string targets it returns the
    /// matching method's name, or the create-new text when no method matches. Other target types
    /// get Binding.DoNothing. Any exception, such as TDSCommands.Sequence or its Model still being
    /// null, yields the text "&lt;Error&gt;".
    /// </summary>
    public class MethodIdTo : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string mId = value as string;
                TDSMethod mMethod = TDSCommands.Sequence.Model.Methods.FirstOrDefault(a => a.Id == mId);
                if (targetType == typeof(string))
                {
                    return mMethod == null ? Welnovel.Panel.Periphery.TDS.Properties.Resources.MethodIdTo_CreateNew : mMethod.Name;
                }
                return Binding.DoNothing;
            }
            catch (Exception)
            {
                return string.Format("<Error>");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("MethodIdTo is the one way binding.");
        }

        /// <summary>
        /// Only the first bound value is used; a null or empty array leaves the target unchanged.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) return Binding.DoNothing;
            if (values.Length < 1) return Binding.DoNothing;
            return Convert(values[0], targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("MethodIdTo is the one way binding.");
        }
    }
}
