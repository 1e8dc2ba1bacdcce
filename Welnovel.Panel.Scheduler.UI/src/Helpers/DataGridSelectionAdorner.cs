/*
 * Draws a dashed red frame with a faint red fill around the selected cells of the DataGrid it
 * adorns, and runs the auto-fill when the mouse is released. On a left-button release with either
 * Ctrl key held, the selected cells in the first realized cell's column become targets. The first
 * two feed AutoFillHelper.GetFillFunction, and each realized cell is then written in selection
 * order. Every mouse release first removes all DataGridSelectionAdorner instances from the grid's
 * layer, this one included.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.UI.UserControls;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    public class DataGridSelectionAdorner : Adorner
    {
        
        private readonly DataGrid _datagrid;
        private readonly SolidColorBrush _backgroundBrush = new SolidColorBrush(Color.FromArgb(50, 255, 0, 0));
        private readonly Pen _pen = new Pen(new SolidColorBrush(Colors.Red), 1);
        private readonly Dictionary<DataGridCellInfo, int[]> _cellInfoToTableRowAndColumn = new Dictionary<DataGridCellInfo, int[]>();

        /// <summary>
        /// The adorned element must be a DataGrid or the cast throws. Hit testing is off so clicks
        /// reach the grid beneath the frame, and the dash pattern is 3 units on and 3 off.
        /// </summary>
        public DataGridSelectionAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _datagrid = (DataGrid)adornedElement;
            _datagrid.MouseUp += DgMouseUp;
            _pen.DashStyle = new DashStyle(new double[] { 3, 3 }, 0);
            IsHitTestVisible = false;
        }

        private void DgMouseUp(object sender, MouseButtonEventArgs e)
        {
            //清除之前的adorner
            var layer = AdornerLayer.GetAdornerLayer(_datagrid);
            var adorners = layer.GetAdorners(_datagrid);
            if (adorners != null)
            {
                foreach (var adorner in adorners.Where(ad => ad is DataGridSelectionAdorner).ToArray())
                {
                    layer.Remove(adorner);
                }
            }
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }
            // GetDataGridCell gives null for cells whose rows have no container, so the first
            // non-null entry picks the column, and that column's binding is handed to every
            // CellWrapper.
            var selectedCells = _datagrid.SelectedCells.Select(GetDataGridCell).ToArray();
            var selectedCell = selectedCells.FirstOrDefault(s => s?.Column != null);
            if (selectedCell == null)
            {
                return;
            }
            var binding = AutoFillHelper.GetBinding(selectedCell);
            if (binding == null)
            {
                return;
            }
            var dataCells = _datagrid.SelectedCells.Where(c => Equals(c.Column, selectedCell.Column))
                .Select(GetDataGridCell).ToArray();
            // At least three cells in that column are needed: two templates and one to fill. Null
            // entries count toward the three but are dropped below, so templates or targets can
            // come out shorter.
            if (dataCells.Length < 3)
            {
                return;
            }
            var templateCells = dataCells.Take(2).Where(c => c != null).Select(c => new CellWrapper(c, binding))
                .ToArray();
            var fillFunc = AutoFillHelper.GetFillFunction(templateCells);
            var targetCells = dataCells.Where(c => c != null).Select(c => new CellWrapper(c, binding)).ToArray();
            // Index i starts at 0 on the first template, so the templates are rewritten too: 10
            // and 20 on top give 10, 20, 30, 40, while 5 and 5 give 5, 6, 7, 8.
            for (var i = 0; i < targetCells.Length; ++i)
            {
                fillFunc(i, targetCells[i]);
            }
            _datagrid.UnselectAllCells();
        }

        /// <summary>
        /// The frame runs from the cell at the top row and leftmost column to the cell at the
        /// bottom row and rightmost column. Both bounds start as the first cell's column and widen
        /// over the selected cells.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Rows are found by item, since a scrolled-out row has no container.
            var rows = _datagrid.SelectedCells.Select(c => _datagrid.Items.IndexOf(c.Item)).ToArray();
            var firstCell = _datagrid.SelectedCells.FirstOrDefault();
            if (rows.Length == 0)
            {
                return;
            }
            // Rows span item indexes; columns use DisplayIndex, so the frame follows the on-screen
            // column order after columns are reordered.
            var minRow = rows.Min();
            var maxRow = rows.Max();
            var minColumn = firstCell.Column.DisplayIndex;
            var maxColumn = firstCell.Column.DisplayIndex;
            foreach (var cell in _datagrid.SelectedCells)
            {
                var row = _datagrid.Items.IndexOf(cell.Item);
                var column = cell.Column.DisplayIndex;
                if (column < minColumn) minColumn = column;
                if (column > maxColumn) maxColumn = column;
                _cellInfoToTableRowAndColumn[cell] = new[] { row, column };
            }
            var topLeft = _cellInfoToTableRowAndColumn.First(c => c.Value[0] == minRow && c.Value[1] == minColumn).Key;
            var rightBottom = _cellInfoToTableRowAndColumn.First(c => c.Value[0] == maxRow && c.Value[1] == maxColumn)
                .Key;
            var dgTopLeftCell = GetDataGridCell(topLeft);
            var dgRightBottomCell = GetDataGridCell(rightBottom);
            // A corner cell scrolled out of view has no container, and then nothing is drawn.
            if (dgTopLeftCell == null || dgRightBottomCell == null)
            {
                return;
            }
            // The corners are pulled in by 4.5 and 3.5 units so the frame sits inside the corner
            // cells rather than on their borders; both points are in grid coordinates, the space
            // the adorner draws in.
            var tl = dgTopLeftCell.TranslatePoint(new Point(4.5, 3.5), _datagrid);
            var br =
                dgRightBottomCell.TranslatePoint(
                    new Point(dgRightBottomCell.RenderSize.Width - 4.5, dgRightBottomCell.RenderSize.Height - 3.5),
                    _datagrid);

            drawingContext.DrawRectangle(_backgroundBrush, _pen, new Rect(tl, br));
        }

        public static DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
        {
            // GetCellContent returns null when the row for the item has not been generated, and
            // then so does this method; otherwise the content's parent is the DataGridCell.
            var cellContent = cellInfo.Column.GetCellContent(cellInfo.Item);
            return (DataGridCell)cellContent?.Parent;
        }
    }
}
