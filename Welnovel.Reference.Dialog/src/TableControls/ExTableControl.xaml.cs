/*
 * Builds the DataGrid columns of a table from a bindable collection of column names and lets the
 * user add, delete and name columns. When ColumnsSource is assigned, the control moves its
 * CollectionChanged subscription from the old collection to the new one and rebuilds the columns.
 * Every later change to that collection triggers a full rebuild. The add and delete buttons edit
 * ColumnsSource, so the grid updates through that same rebuild path rather than directly.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference.Dialog.TableControls
{
    public partial class ExTableControl
    {
        public static readonly DependencyProperty ColumnsSourceProperty =
            DependencyProperty.Register("ColumnsSource", typeof(BindingCollectionWrapper<string>), typeof(ExTableControl),
                new UIPropertyMetadata(null, ColumnsSourceChanged));

        public BindingCollectionWrapper<string> ColumnsSource
        {
            get { return (BindingCollectionWrapper<string>)GetValue(ColumnsSourceProperty); }
            set { SetValue(ColumnsSourceProperty, value); }
        }

        /// <summary>
        /// Unsubscribing from the old collection stops it from rebuilding this grid after it has
        /// been replaced. A null new value leaves the old columns in place.
        /// </summary>
        private static void ColumnsSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var userControl = dependencyObject as ExTableControl;
            if (userControl == null) return;

            var oldCollection = dependencyPropertyChangedEventArgs.OldValue as BindingCollectionWrapper<string>;
            if (oldCollection != null) oldCollection.CollectionChanged -= userControl.ColumnsCollectionChanged;

            var newCollection = dependencyPropertyChangedEventArgs.NewValue as BindingCollectionWrapper<string>;
            if (newCollection == null) return;

            newCollection.CollectionChanged += userControl.ColumnsCollectionChanged;
            userControl.CreateColumns(newCollection);

        }

        public static readonly DependencyProperty VisibilityExpertProperty =
            DependencyProperty.Register("VisibilityExpert", typeof (Visibility), typeof (ExTableControl),
                                        new UIPropertyMetadata(Visibility.Visible, VisibilityExpertChanged));

        public Visibility VisibilityExpert
        {
            get { return (Visibility)GetValue(VisibilityExpertProperty); }
            set { SetValue(VisibilityExpertProperty, value); }
        }

        private static void VisibilityExpertChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        /// <summary>
        /// Any kind of change, including a rename, rebuilds every column instead of patching one.
        /// </summary>
        private void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateColumns(sender as BindingCollectionWrapper<string>);
        }

        /// <summary>
        /// Always clears first, so a null source leaves an empty grid without the add-column
        /// header.
        /// </summary>
        private void CreateColumns(BindingCollectionWrapper<string> columns)
        {
            grdTable.Columns.Clear();

            if (columns == null) return;

            for (int i = 0; i < columns.Count; i++)
            {
                // Column i binds to the row item's indexer at position i. Row values are therefore
                // matched to columns by position, not by name.
                var binding = new System.Windows.Data.Binding(string.Format("[{0}]", i));

                // All columns get the same star width, so they share the available width equally.
                var column = new DataGridTextColumn
                    {
                        Header = columns[i],
                        Binding = binding,
                        Width = new DataGridLength(10, DataGridLengthUnitType.Star),
                        HeaderStyle = Resources["ColumnHeaderStyle"] as Style
                    };

                grdTable.Columns.Add(column);
            }

            // The trailing read-only template column carries the header template, which presumably
            // hosts the add-column button.
            grdTable.Columns.Add(new DataGridTemplateColumn
                {
                    HeaderTemplate = Resources["AddColumnHeaderTemplate"] as DataTemplate,
                    IsReadOnly = true
                });
        }

        public ExTableControl()
        {
            InitializeComponent();
        }

        private void AddColumnClick(object sender, RoutedEventArgs e)
        {
            if (ColumnsSource == null) return;

            var newName = Properties.Resources.ExTableControl_NewColumn;
            var name = newName;

            int nameIndex = 1;
            // Appends 1, 2 and so on to the base name until it is unique. If the base name and
            // base+"1" already exist, the new column gets base+"2".
            while (ColumnsSource.Any(v => v.Value == name))
            {
                name = newName + nameIndex.ToString();
                nameIndex ++;
            }

            ColumnsSource.Add(new BindingItemWrapper<string> { Value = name});
        }

        private void DeleteColumnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;

            // The button's Tag must hold the column's wrapper item. Otherwise the click does
            // nothing.
            var item = button.Tag as BindingItemWrapper<string>;
            if (item == null) return;

            if (ColumnsSource == null) return;

            ColumnsSource.Remove(item);
        }

        private void ExtraNameTextChanged(object sender, TextChangedEventArgs e)
        {
            var txtBox = (TextBox)sender;
            if(txtBox == null) return;

            // Removes every occurrence of the first character that is not a letter, digit or
            // underscore. Setting Text raises this handler again, so other bad characters go on
            // later passes, for example "a b-c" becomes "ab-c" and then "abc".
            var match = System.Text.RegularExpressions.Regex.Match(txtBox.Text, "([^a-zA-Z0-9_])");
            if(match.Success)
                txtBox.Text = txtBox.Text.Replace(match.Groups[1].Value, "");
        }
    }
}
