/*
 * Lets the user choose, order, rename and set rounding codes for table columns. The choice is
 * stored as text with one line per shown column, each holding key, round and name separated by
 * tabs, and the lines are joined by newlines. The constructor parses that text into the given
 * column collection, marking the listed columns and moving them to the top. Drag and drop and the
 * context menu then edit Columns. Apply writes the displayed columns back in the same format and
 * raises Setted with the result.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.SmartReport.Process.UI.Helpers;

namespace Welnovel.Analytic31.Combine.SettingsEdit.UserControls
{
    /// <summary>
    ///     Interaction logic for ColumnsEditor.xaml
    /// </summary>
    public partial class ColumnsEditor : INotifyPropertyChanged
    {
        private ObservableCollection<CustomTableColumn> _columns;

        public event Action<string> Setted;

        /// <summary>
        ///     Колонки.
        /// </summary>
        public ObservableCollection<CustomTableColumn> Columns
        {
            get { return _columns; }
            set
            {
                _columns = value;
                OnPropertyChanged("Columns");
            }
        }

        /// <summary>
        ///     Выбранная колонка.
        /// </summary>
        public CustomTableColumn SelectedColumn { get; set; }

        /// <summary>
        /// value is the saved column text. A null value throws in Parse, which splits it directly.
        /// </summary>
        public ColumnsEditor(ObservableCollection<CustomTableColumn> columns, string value)
        {
            InitializeComponent();

            Columns = Parse(columns, value);
        }

        /// <summary>
        /// Works on the passed collection itself, changing flags, names and order, and returns that
        /// same instance. Columns missing from the text keep their current IsDisplay flag. Lines
        /// with fewer than three fields or an unknown key are skipped, and any fields after the
        /// third are ignored.
        /// </summary>
        private ObservableCollection<CustomTableColumn> Parse(ObservableCollection<CustomTableColumn> columns,
            string value)
        {
            // Walking the lines backwards and inserting each match at index 0 leaves the listed
            // columns on top in text order. For lines A then B, B is moved first and A then goes
            // above it, giving A, B, then the rest.
            var lines = value.Split('\n');

            // отображаем отмеченные колонки в обратном порядке
            for (var i = lines.Length - 1; i >= 0; i--)
            {
                var values = lines[i].Split('\t');
                if (values.Length < 3) continue;
                var key = values[0];

                var column = columns.FirstOrDefault(c => c.Key == key);
                if (column == null) continue;

                column.IsDisplay = true;
                column.Round = values[1];
                column.Name = values[2];
                var index = columns.IndexOf(column);

                // перемещаем этот параметр на первые позиции
                columns.RemoveAt(index);
                columns.Insert(0, column);
            }
            return columns;
        }

        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            e.CanDo = true;
        }

        /// <summary>
        /// Any row may be dragged, but a drop is accepted only when the dragged item is a
        /// CustomTableColumn.
        /// </summary>
        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            e.CanDo = e.DragItem is CustomTableColumn;
        }

        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            // Only displayed columns are written, in their current grid order, so drag reordering
            // decides the saved order. For example, a column with key A, round F2 and name Alpha
            // gives the line A, tab, F2, tab, Alpha.
            var values = Columns.Where(c => c.IsDisplay).Select(c => c.Key + "\t" + c.Round + "\t" + c.Name);
            var result = string.Join("\n", values);

            if (Setted != null) Setted(result);
        }

        private void OpenContextMenu(object sender, RoutedEventArgs e)
        {
            if (SelectedColumn == null)
            {
                return;
            }
            // The codes this menu can set are R, F0 to F9, G1 to G9 and E1 to E9.
            var menu = new ContextMenu();

            // сброс точности
            var noneMenuItem = new MenuItem {Header = Properties.Resources.MenuRoundNone};
            noneMenuItem.Click += (o, args) => { SelectedColumn.Round = "R"; };
            menu.Items.Add(noneMenuItem);

            // точность как у значения F
            var menuItemF = new MenuItem {Header = Properties.Resources.MenuRoundF};
            for (var i = 0; i <= 9; i++)
            {
                // The digit comes from the clicked item's Header rather than the loop variable, so
                // Header 3 gives F3. SelectedColumn is read when the item is clicked, not when the
                // menu is built.
                var item = new MenuItem {Header = i};
                item.Click += (o, args) =>
                                  {
                                      var mi = (MenuItem) o;
                                      SelectedColumn.Round = string.Format("F{0}", mi != null ? mi.Header : null);
                                  };
                menuItemF.Items.Add(item);
            }
            menu.Items.Add(menuItemF);

            // точность как у значения G
            var menuItemG = new MenuItem {Header = Properties.Resources.MenuRoundG};
            for (var i = 1; i <= 9; i++)
            {
                var item = new MenuItem {Header = i};
                item.Click += (o, args) =>
                                  {
                                      var mi = (MenuItem) o;
                                      SelectedColumn.Round = string.Format("G{0}", mi != null ? mi.Header : null);
                                  };
                menuItemG.Items.Add(item);
            }
            menu.Items.Add(menuItemG);

            // точность как у значения E
            var menuItemE = new MenuItem {Header = Properties.Resources.MenuRoundE};
            for (var i = 1; i <= 9; i++)
            {
                var item = new MenuItem {Header = i};
                item.Click += (o, args) =>
                                  {
                                      var mi = (MenuItem) o;
                                      SelectedColumn.Round = string.Format("E{0}", mi != null ? mi.Header : null);
                                  };
                menuItemE.Items.Add(item);
            }
            menu.Items.Add(menuItemE);

            menu.IsOpen = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Welnovel.Analytic31.Combine.Annotations.NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
