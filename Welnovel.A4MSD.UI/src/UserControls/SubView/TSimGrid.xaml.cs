/*
 * A wrapper around the inner DataGrid dGrid that exposes its selection, a read-only flag, and a
 * two-way Selected value. Column visibility depends on IsChina and on the IonizationType of the
 * settings view model. It is recomputed when IsChina is set, when SettingsView is replaced, and
 * when the settings raise a weak PropertyChanged for IonizationType. The delete command raises
 * Delete and then restores focus to the grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.A4MSD.UI.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel;
using Welnovel.A4MSD.UI.UserControls.SubControls;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    /// <summary>
    /// Interaction logic for TSimGrid.xaml
    /// </summary>
    public partial class TSimGrid : IWeakEventListener
    {
        public event Action<TSimGrid> Delete;

        public TSimGrid()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
                "IsReadOnly",
                typeof (bool),
                typeof (TSimGrid),
                new PropertyMetadata(false));

        public bool IsReadOnly
        {
            get { return (bool) GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public IList SelectedItems
        {
            get { return dGrid.SelectedItems; }
        }

        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register(
                "Selected",
                typeof (object), 
                typeof (TSimGrid),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// A plain field rather than a dependency property. Its setter applies the visibility rules
        /// immediately.
        /// </summary>
        private bool _isChina;

        public bool IsChina
        {
            get { return _isChina; }
            set
            {
                _isChina = value;
                SetupVisibility();
            }
        }

        public object Selected
        {
            get { return GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }


        private static void SettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (TSimGrid) d;

            grid.Subscribe(e.OldValue as A4MSDSettingsViewModel, e.NewValue as A4MSDSettingsViewModel);
            grid.SetupVisibility();
        }

        public static readonly DependencyProperty SettingsViewProperty =
            DependencyProperty.Register(
                "SettingsView",
                typeof(A4MSDSettingsViewModel), 
                typeof (TSimGrid),
                new UIPropertyMetadata(null, SettingsChanged));

        public A4MSDSettingsViewModel SettingsView
        {
            get { return (A4MSDSettingsViewModel)GetValue(SettingsViewProperty); }
            set { SetValue(SettingsViewProperty, value); }
        }

        /// <summary>
        /// Listens through PropertyChangedEventManager so the settings object does not hold a
        /// strong reference to the grid. Removing the listener before adding it keeps a single
        /// registration when the same object is subscribed twice.
        /// </summary>
        private void Subscribe( A4MSDSettingsViewModel oldValue, A4MSDSettingsViewModel newValue)
        {
            if (oldValue != null)
            {
                PropertyChangedEventManager.RemoveListener(oldValue, this, "IonizationType");
            }
            if (newValue != null)
            {
                PropertyChangedEventManager.RemoveListener(newValue, this, "IonizationType");
                PropertyChangedEventManager.AddListener(newValue, this, "IonizationType");
            }
        }

        /// <summary>
        /// When IsChina is set, the length, settings and polarity columns are collapsed whatever
        /// the settings say. Otherwise, with no settings, the columns are left as they are. With
        /// settings, length and settings show, and polarity shows only when IonizationType equals
        /// 2.
        /// </summary>
        private void SetupVisibility()
        {
            if (IsChina)
            {
                lengthColumn.Visibility =
                    settingsColumn.Visibility =
                    polarityColumn.Visibility = Visibility.Collapsed;
                return;
            }
            if (SettingsView == null)
            {
                return;
            }
            polarityColumn.Visibility = SettingsView.IonizationType == 2 
                ? Visibility.Visible : Visibility.Collapsed;
            lengthColumn.Visibility =
                settingsColumn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only IonizationType changes are registered, so every call reapplies visibility.
        /// Returning true tells the manager the event was handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            SetupVisibility();
            return true;
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The current cell is read before Delete is raised, because the handler may remove its
            // row. Focus is restored later through the dispatcher, so it runs after the grid has
            // updated. The column's display index is used to refocus.
            var cell = dGrid.CurrentCell;
            var eventHandler = Delete;
            if (eventHandler != null)
            {
                eventHandler(this);
            }
            if (cell.Column != null)
            {
                Dispatcher.BeginInvoke(new Action(() => UIHelper.FocusSelectedItem(dGrid, cell.Column.DisplayIndex)));
            }
        }
    }
}
