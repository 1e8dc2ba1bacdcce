/*
 * Picks one brush from an ordered list of BrushItem conditions and exposes it as CurrentBrush.
 * When the data context reports IsOutOfNorm, it uses that item's warning variant instead. Items
 * added to Brushes are placed into the control's main grid, so they join its tree and receive the
 * data context. Item state changes, warning changes and data context changes all rerun the same
 * selection. BrushControl supplies the real grid from its XAML, while the base alone hands out a
 * fresh, detached Grid on each call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Mnemo
{
    /// <summary>
    ///     Interaction logic for BrushControl.xaml
    /// </summary>
    public partial class BrushControl
    {
        public BrushControl()
        {
            InitializeComponent();
        }

        public override Grid MainGrid()
        {
            return _mainGrid;
        }
    }

    public class BrushControlBase : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Green until the first selection assigns a brush, and it stays that way when no item
        /// qualifies.
        /// </summary>
        public static readonly DependencyProperty CurrentBrushProperty =
            DependencyProperty.Register(
                "CurrentBrush",
                typeof(Brush),
                typeof(BrushControlBase),
                new FrameworkPropertyMetadata(
                new SolidColorBrush(Colors.Green)));

        public static readonly DependencyProperty IsWarningProperty =
            DependencyProperty.Register(
                "IsWarning",
                typeof(bool),
                typeof(BrushControlBase),
                new FrameworkPropertyMetadata(false, IsWarningChanged));

        private readonly ObservableCollection<BrushItem> _brushes = new ObservableCollection<BrushItem>();

        public BrushControlBase()
        {
            DataContextChanged += SelfDataContextChanged;
            // Any add, remove or replace in Brushes resubscribes the whole list and reselects; the
            // direct call below covers the empty initial state.
            _brushes.CollectionChanged += (s, e) => SubscribeBrushes();
            SubscribeBrushes();
        }

        private void SelfDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The explicit Source ties IsWarning to the new data context object, so the warning
            // flag follows whichever context is current.
            var isOutOfNormBinding = new Binding("IsOutOfNorm") { Source = DataContext };
            SetBinding(IsWarningProperty, isOutOfNormBinding);
            BrushItemStateChanged(null, null);
        }

        public virtual Grid MainGrid()
        {
            return new Grid();
        }

        private void SubscribeBrushes()
        {
            foreach (BrushItem brush in Brushes)
            {
                // Removing before adding keeps exactly one handler per item, even though this loop
                // runs again for items already in the list.
                brush.StateChanged -= BrushItemStateChanged;
                brush.StateChanged += BrushItemStateChanged;
                Grid main = MainGrid();
                // A visual can have only one parent, so the item is removed before being re-added;
                // sitting in the grid is what lets it inherit the data context.
                main.Children.Remove(brush);
                main.Children.Add(brush);
            }
            BrushItemStateChanged(null, null);
        }

        public Brush CurrentBrush
        {
            get { return (Brush)GetValue(CurrentBrushProperty); }
            set { SetValue(CurrentBrushProperty, value); }
        }

        public bool IsWarning
        {
            get { return (bool)GetValue(IsWarningProperty); }
            set { SetValue(IsWarningProperty, value); }
        }

        private static void IsWarningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only BrushControl instances reselect here; for any other subclass the change just
            // updates the property value.
            var control = d as BrushControl;
            if (control == null)
            {
                return;
            }

            control.BrushItemStateChanged(null, null);
        }

        private void BrushItemStateChanged(object sender, EventArgs e)
        {
            // The main idea: to check all the brushes, find Last brush firing condition, and set it as
            // CurrentBrush. Unless any condition found, Default brush set as CurrentBrush

            BrushItem brush = Brushes.LastOrDefault(bi => bi.IsFired);
            // Example: with items [Default (no Binding), A, B], the default item fires as soon as
            // it gets a data context. If neither A nor B matches, the default is the last fired
            // item. If A matches, A wins over the default, and if A and B both match, B wins.
            if (brush == null)
            {
                // Reached only when nothing has fired, for instance before the items receive a
                // data context.
                brush = Brushes.FirstOrDefault(br => br.Binding == null);
            }
            if (brush == null)
            {
                // No candidate at all, so CurrentBrush keeps its previous value.
                return;
            }
            CurrentBrush = IsWarning ? brush.WarningBrush : brush.NormalBrush;
        }

        public ObservableCollection<BrushItem> Brushes
        {
            get { return _brushes; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
