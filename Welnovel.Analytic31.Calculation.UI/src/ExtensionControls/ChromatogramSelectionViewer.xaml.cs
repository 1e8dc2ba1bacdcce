/*
 * Shows the chromatograms of a SelectionInfo as a one-column grid of rows. Each group gets a
 * header row with a wheat background, followed by one text row per chromatogram id. Setting
 * SelectionInfo, or calling Refresh, rebuilds every row and child from scratch.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Calculation.UI.Properties;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionControls
{
    public class ChromatogramSelectionViewer : Grid, IControl
    {
        private SelectionInfo _selectionInfo;
        /// <summary>
        /// Index of the most recently added row. AddRow increments it, and the Create methods place
        /// their element at this index.
        /// </summary>
        private int _row;

        public SelectionInfo SelectionInfo
        {
            get { return _selectionInfo; }
            set
            {
                _selectionInfo = value;
                // Rebuilding on every assignment keeps the grid in step with the value; assigning
                // null clears the grid.
                Refresh();
            }
        }

        private void Update(SelectionInfo selectionInfo)
        {
            Children.Clear();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            // Starting at -1 makes the first AddRow produce row 0.
            _row = -1;

            if (selectionInfo == null)
                return;

            // With a single group, the header shows a fixed resource string instead of the group
            // name.
            var manyGroups = selectionInfo.GroupsInfo.Count > 1;

            foreach (var groupInfo in selectionInfo.GroupsInfo)
            {
                CreateHeaderGroup(groupInfo, manyGroups);

                foreach (string chromatogram in groupInfo.Chromatograms)
                    CreateChromatogramView(chromatogram);
            }
        }

        private void CreateChromatogramView(string chromatogram)
        {
            AddRow();

            var textBlock = new TextBlock { Text = chromatogram };
            textBlock.SetValue(Grid.RowProperty, _row);
            Children.Add(textBlock);
        }

        private void CreateHeaderGroup(GroupChromatogramInfo groupChromatogramInfo, bool manyGroups)
        {
            AddRow();

            var border = new Border { Background = Brushes.Wheat };

            var textBlock = new TextBlock
            {
                Text = manyGroups ? groupChromatogramInfo.Name : Properties.Resources.ChromatogramSelectionViewer_CreateHeaderGroup_Хроматограммы_расчёта
            };

            border.Child = textBlock;
            border.SetValue(Grid.RowProperty, _row);
            Children.Add(border);
        }

        /// <summary>
        /// Adds the row definition and advances _row together, so the element created next lands in
        /// the new row.
        /// </summary>
        private void AddRow()
        {
            RowDefinitions.Add(new RowDefinition());
            _row++;
        }

        public void Refresh()
        {
            Update(SelectionInfo);
        }
    }
}
