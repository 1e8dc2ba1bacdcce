/*
 * Builds a channel table for a graph: an X-axis limits panel above the grid, plus three columns
 * that edit each channel's Y-axis minimum, range and maximum. The constructor hides base columns,
 * stores the graph and wrappers, then builds the X panel and the Y columns. GetChannelEx links
 * each channel to the wrapper with the same Channel through Tag, which the "Tag.ViewY.*" column
 * bindings rely on. Property changes redraw the graph. After Dispose, every method except the
 * constructor returns at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.CommonClasses;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls.Setup
{
    /// <summary>
    /// Управление параметрами отображения каналов на графике
    /// </summary>
    public class ChannelViewSetup : ChannelTable, IDisposable
    {
        /// <summary>
        /// Per-channel view settings; GetChannelEx matches them to channels, and Dispose sets this
        /// to null.
        /// </summary>
        private List<ChannelWrapperEx> _wrappers;
        private Graph _graph;
        private bool _isDisposed;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ChannelViewSetup(Graph graph, List<ChannelWrapperEx> wrappers)
        {
            base.PermanentHideColumns(
                "Channel.ResponseUnit", 
                "Channel.Samples.Frequency", 
                "Channel.IsPeakPointsEdited", 
                "Channel.Samples.StartTime", 
                "Channel.Samples.Calculation.NoiseVoltage", 
                "Channel.Samples.Calculation.NoiseAmperage",
                "Channel.Samples.Calculation.DriftVoltage",
                "Channel.Samples.Calculation.DriftAmperage",
                "Channel.Samples.Calculation.StartTime",
                "Channel.AdditionInfo");
            _wrappers = wrappers;
            _graph = graph;
            // Must run after _graph is assigned, because CreateAxesX reads _graph._graph.ViewX.
            CreateAxesX();
            CreateColumns();
            SetDataGridProps("#ChannelViewSetup", "Настройка отображения каналов", StorageType.Global);
        }

        /// <summary>
        /// Каналы
        /// </summary>
        protected override List<ChannelEx> GetChannelEx()
        {
            // After Dispose the table gets no channels, so no new Tag links or subscriptions are
            // made.
            if (_isDisposed)
                return new List<ChannelEx>();
            var list = base.GetChannelEx();
            if (_wrappers != null)
                foreach (var channelEx in list)
                {
                    // A channel with no matching wrapper keeps its current Tag, so its Y-limit
                    // cells have no ViewY to bind to.
                    var wr = _wrappers.FirstOrDefault(a => a.Channel == channelEx.Channel);
                    if (wr != null)
                    {
                        // Registers the wrapper's ViewY with the table; Dispose passes false for
                        // each wrapper's ViewY.
                        this.Subscribe(wr.ViewY, true);
                        channelEx.Tag = wr;
                    }
                }

            return list;
        }

        /// <summary>
        /// Создает панель настройки оси Х
        /// </summary>
        protected void CreateAxesX()
        {
            if (_isDisposed)
                return;

            // Appends an auto-height row at the bottom of the outer grid; its index is Count - 1,
            // stored below as "column".
            grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            var axeX = _graph._graph.ViewX;
            var column = grid.RowDefinitions.Count - 1;
            Grid grd = new Grid();
            Grid.SetRow(grd, column);
            grid.Children.Add(grd);

            grd.RowDefinitions.Add(new RowDefinition());
            grd.RowDefinitions.Add(new RowDefinition());
            // Four content columns, each followed by a 5-pixel spacer, give columns 0–7: the label
            // in 0 and editors in 2, 4 and 6. A star column at index 8 takes the remaining width.
            for (var i = 0; i < 4; i++)
            {
                var cd = new ColumnDefinition();
                if (i == 0)
                    cd.Width = GridLength.Auto;
                else
                    GridExtension.SetWidth(cd, 120);
                grd.ColumnDefinitions.Add(cd);
                grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            }
            grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var tb = new TextBlock
                         {
                             Text = Properties.Resources.ChannelViewSetup_CreateAxesX_Ось_X,
                             FontWeight = FontWeights.Bold
                         };
            // The bold caption sits in column 0 and spans both rows, beside the caption/editor
            // pairs.
            Grid.SetRowSpan(tb, 2);
            grd.Children.Add(tb);
            // Each call puts a caption in row 0 and an editor in row 1 of the given column, bound
            // to the X view object's property.
            CreateProp(grd, axeX, Properties.Resources.ChannelViewSetup_CreateColumns_Минимум, "Minimum", 2);
            CreateProp(grd, axeX, Properties.Resources.ChannelViewSetup_CreateColumns_Размах, "Range", 4);
            CreateProp(grd, axeX, Properties.Resources.ChannelViewSetup_CreateColumns_Максимум, "Maximum", 6);

        }

        private void CreateProp(Grid grd, object source, string nameProp, [Localizable(false)] string pathProp, int column)
        {
            if (_isDisposed)
                return;

            var tb1 = new TextBlock { Text = nameProp, Margin = new Thickness(3) };
            Grid.SetColumn(tb1, column);
            grd.Children.Add(tb1);

            // Shows three decimals, and the binding path is resolved against the given source
            // rather than a DataContext.
            var tb = new DoubleTextBox {StringFormat = "F3"};
            tb.SetBinding(DoubleTextBox.ValueProperty, new Binding(pathProp) { Source = source });
            Grid.SetColumn(tb, column);
            Grid.SetRow(tb, 1);
            grd.Children.Add(tb);
        }

        /// <summary>
        /// Создать колонки в гриде
        /// </summary>
        private void CreateColumns()
        {
            if (_isDisposed)
                return;

            //Масштаб по вертикальной оси графика
            CreateDoubleColumn(Properties.Resources.ChannelViewSetup_CreateColumns_Минимум, "Tag.ViewY.Minimum");
            CreateDoubleColumn(Properties.Resources.ChannelViewSetup_CreateColumns_Размах, "Tag.ViewY.Range");
            CreateDoubleColumn(Properties.Resources.ChannelViewSetup_CreateColumns_Максимум, "Tag.ViewY.Maximum");
        }

        private void CreateDoubleColumn(string header, string path)
        {
            if (_isDisposed)
                return;

            // SortMemberPath uses the same path as the binding, so sorting follows the displayed Y
            // limit.
            var column = new DataGridDoubleColumn
                             {
                                 Header = header,
                                 SortMemberPath = path,
                                 StringFormat = "F3",
                                 Binding = new Binding(path)             
                             };
            dataGrid.Columns.Add(column);
        }

        /// <summary>
        /// Реакция на изменение свойств объекта
        /// </summary>
        protected override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isDisposed)
                return;

            // Any reported property change triggers a redraw, whatever property changed.
            _graph.Redraw(false);
        }

        #region IDisposable

        public void Dispose()
        {
            if (_isDisposed)
                return;
            // The flag is set first, so a second call, or later calls to the other methods, return
            // at once.
            _isDisposed = true;
            // Clears the base-class bindings so the table stops tracking the chromatogram and
            // channels.
            this._chromatogramBind.Bind(null);
            this._channelsBind.Bind(null, new string[] {});
            // Passes false for every wrapper's ViewY, matching the true passed in GetChannelEx.
            if (_wrappers != null)
                foreach (var wrapper in _wrappers)
                    this.Subscribe(wrapper.ViewY, false);
            // Dropping both references lets the graph and wrappers be released from this table.
            _wrappers = null;
            _graph = null;
        }

        #endregion
    }
}
