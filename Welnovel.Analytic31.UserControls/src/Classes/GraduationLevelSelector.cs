/*
 * Combo box for choosing a graduation level. Its items are a leading resource entry followed by
 * the numbers 1 to GraduationLevelSize, and the selected index equals the level number. Init
 * rebuilds the items whenever the size changes. The two-way GraduationLevelNumber and
 * SelectedIndex are kept in step in both directions: the selection handler is detached during
 * programmatic index changes, and _blockChange stops the level-changed callback from re-applying a
 * value that the selection just produced.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary />
    public class GraduationLevelSelector : ComboBox
    {
        public static readonly DependencyProperty GraduationLevelNumberProperty =
            DependencyProperty.Register("GraduationLevelNumber", typeof(int), typeof(GraduationLevelSelector),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                    GraduationLevelNumberChanged));

        /// <summary>
        /// Set only while the selection handler writes GraduationLevelNumber, so
        /// OnGraduationLevelNumberChanged does not push the same value back into SelectedIndex.
        /// </summary>
        private bool _blockChange;

        /// <summary />
        public GraduationLevelSelector()
        {
            Init();
        }

        private static void GraduationLevelNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GraduationLevelSelector)d).OnGraduationLevelNumberChanged();
        }

        /// <summary />
        public int GraduationLevelNumber
        {
            get
            { return (int)GetValue(GraduationLevelNumberProperty); }
            set
            { SetValue(GraduationLevelNumberProperty, value); }
        }
        public static readonly DependencyProperty GraduationLevelSizeProperty =
           DependencyProperty.Register("GraduationLevelSize", typeof(int), typeof(GraduationLevelSelector),
                                       new PropertyMetadata(0, GraduationLevelSizeChanged));

        private static void GraduationLevelSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GraduationLevelSelector)d).Init();
        }

        /// <summary />
        public int GraduationLevelSize
        {
            get
            { return (int)GetValue(GraduationLevelSizeProperty); }
            set
            { SetValue(GraduationLevelSizeProperty, value); }
        }

        private void Init()
        {
            // Detached while ItemsSource is replaced and the index set, so these programmatic
            // changes are not written back into GraduationLevelNumber.
            SubscribeToSelectionChange(false);
            List<string> items = new List<string>();
            items.Add(Properties.Resources.GraduationLevelSelector_Init_нет);
            for (int i = 1; i <= GraduationLevelSize; i++)
                items.Add(i.ToString(CultureInfo.InvariantCulture));

            ItemsSource = items;
            // Example: a size of 3 gives [resource entry, "1", "2", "3"]. A level of 2 selects
            // index 2, the "2" entry. A level of 5 exceeds the size and selects index 0, without
            // writing 0 back to GraduationLevelNumber.
            int levelNumber = GraduationLevelNumber;
            if (GraduationLevelNumber > GraduationLevelSize)
                levelNumber = 0;
            SelectedIndex = levelNumber;
            SubscribeToSelectionChange(true);
        }

        private void SubscribeToSelectionChange(bool flg)
        {
            // The handler is always removed first, so repeated calls with true never attach it
            // twice.
            SelectionChanged -= GraduationLevelSelector_SelectionChanged;
            if (flg)
                SelectionChanged += GraduationLevelSelector_SelectionChanged;
        }

        private void OnGraduationLevelNumberChanged()
        {
            if (_blockChange)
                return;
            SubscribeToSelectionChange(false);
            SelectedIndex = GraduationLevelNumber;
            SubscribeToSelectionChange(true);
        }

        private void GraduationLevelSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _blockChange = true;
            GraduationLevelNumber = SelectedIndex;
            _blockChange = false;
        }
    }
}
