/*
 * Shows a strip of per-column result cells under a WPF DataGrid, drawn on a Canvas that scrolls
 * sideways with the grid. Assigning DataGrid hooks the grid's columns, items source, row headers,
 * scrolling and IsUpdated flag, then schedules CreateResultsSync. CreateResultsSync builds one
 * ResultHandler with a bordered TextBlock per column. RebuildPanelSync places the cells that fit
 * the visible width in display-index order. Building, recalculating and relayout are each
 * debounced through their own one-shot Timer, which marshals back to the UI thread. While
 * recalculation is pending, the canvas turns lavender until the next mouse press or explicit
 * Recalc.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Welnovel.DataGridHelper
{
  public class DataGridResults : UserControl, INotifyPropertyChanged
  {
    private static Func<ContextMenu> _contextMenuDelegate;

    /// <summary>
    /// Static, so shared by every instance. Once a non-null delegate is stored, any later
    /// assignment throws, while a stored null can still be replaced.
    /// </summary>
    public static Func<ContextMenu> ContextMenuDelegate
    {
      get
      {
        return _contextMenuDelegate;
      }
      set
      {
        if (_contextMenuDelegate != null) throw new Exception("ContextMenuDelegate");
        _contextMenuDelegate = value;
      }
    }

    /// <summary>
    /// Invokes the delegate for a fresh menu on each call, or returns an empty ContextMenu when
    /// none is set. ShowContextMenu then appends its result-type items to that menu.
    /// </summary>
    public ContextMenu CreateContextMenu()
    {
      var func = ContextMenuDelegate;
      if (func != null)
        return func();
      return new ContextMenu();
    }

    /// <summary>
    /// Changing the grid runs OnDataGridChanged, which wires the listeners and schedules the cells
    /// to be built.
    /// </summary>
    public static readonly DependencyProperty DataGridProperty = DependencyProperty.Register(
      "DataGrid", typeof (DataGrid), typeof (DataGridResults), new PropertyMetadata(null, DataGridChanged));

    private static void DataGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((DataGridResults)d).OnDataGridChanged();
    }

    public DataGrid DataGrid
    {
      get { return (DataGrid)GetValue(DataGridProperty); }
      set { SetValue(DataGridProperty, value); }
    }

    /// <summary>
    /// Flows into every ResultHandler through a one-way binding made in CreateResultsSync. Turning
    /// it on makes each handler compute at once; while it is off, data changes only mark the panel
    /// as needing recalculation.
    /// </summary>
    public static readonly DependencyProperty IsAutoCalculateProperty = DependencyProperty.Register(
      "IsAutoCalculate", typeof(bool), typeof(DataGridResults), new PropertyMetadata(default(bool)));

    public bool IsAutoCalculate
    {
      get { return (bool) GetValue(IsAutoCalculateProperty); }
      set { SetValue(IsAutoCalculateProperty, value); }
    }

    readonly Canvas _canvas = new Canvas {HorizontalAlignment = HorizontalAlignment.Stretch};
    /// <summary>
    /// Starts true, so the first SetupColor paints the canvas lavender until a recalculation has
    /// run.
    /// </summary>
    private bool _isNeedRecalc = true;

    public DataGridResults()
    {
      Content = _canvas;
      // Cell placement depends on the canvas width, so any width change schedules a relayout.
      DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(Canvas))
        .AddValueChanged(_canvas, RebuildNeeded);
      _canvas.PreviewMouseDown -= PanelPreviewMouseDown;
      _canvas.PreviewMouseDown += PanelPreviewMouseDown;
      _canvas.PreviewMouseUp -= _canvas_PreviewMouseUp;
      _canvas.PreviewMouseUp += _canvas_PreviewMouseUp;
      _canvas.PreviewMouseMove -= _canvas_PreviewMouseMove;
      _canvas.PreviewMouseMove += _canvas_PreviewMouseMove;
      _canvas.MouseLeave -= _canvas_MouseLeave;
      _canvas.MouseLeave += _canvas_MouseLeave;
      ResultHandlers = new List<ResultHandler>();
    }

    void _canvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // Clearing Selected on every handler removes all highlighting when the pointer leaves.
      foreach (var result in ResultHandlers)
        result.Selected = false;
    }

    void _canvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      var result = FindResultHandler(e.MouseDevice.GetPosition(this));
      // At most one handler stays selected, and its Selected value drives the border brush and
      // visibility bindings of its cell.
      foreach (var resultHandler in ResultHandlers) resultHandler.Selected = resultHandler == result;
    }

    void _canvas_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Only a right-button release opens the result-type menu.
      if (e.ChangedButton != System.Windows.Input.MouseButton.Right) return;
      ShowContextMenu(e.MouseDevice.GetPosition(this));
    }

    /// <summary>
    /// Walks the cells in display order with the same left edge and fit test as RebuildPanelSync,
    /// so only drawn cells can be hit. Example: row header width 20, no scroll, widths 50 and 30
    /// give edges 20 and 70. A point at X 60 picks the first cell, because the walk stops at 70.
    /// </summary>
    private ResultHandler FindResultHandler(Point point)
    {
      var conv = new DisplayIndexToPosition {DataGrid = DataGrid};
      var width = _canvas.ActualWidth;
      if (width == 0) return null;
      double left = rowWidth - scrollPostion;
      ResultHandler found = null;

      foreach (var resultHandler in ResultHandlers.OrderBy(a => conv.GetPosition(a.DataGridColumn)))
      {
        var control = resultHandler.Control;
        var w = control.Visibility == Visibility.Collapsed ? 0.0 : control.Width;
        // Stops at the first cell starting right of the point, which leaves found as the last cell
        // starting at or before it.
        if (left > point.X) break;
        // Reset on each step, so a preceding cell is not returned when the nearer one is hidden or
        // clipped.
        found = null;
        if (resultHandler.DataGridColumn.Visibility == Visibility.Visible &&
          left >= 0 && left + w <= width)
        {
          found = resultHandler;
        }
        left += control.Visibility == Visibility.Collapsed ? 0.0 : control.Width;
      }
      return found;
    }

    /// <summary>
    /// Lists every DataGridResultType value, but only those that suit the column, and checks the
    /// one the column currently uses.
    /// </summary>
    private void ShowContextMenu(Point point)
    {
      var resultHandler = FindResultHandler(point);
      if (resultHandler == null) return;
      var dataGridColumn = resultHandler.DataGridColumn;
      var menu = CreateContextMenu();
      foreach (DataGridResultType type in Enum.GetValues(typeof(DataGridResultType)))
      {
        // Columns without numbers offer only the types for which IsSimpleResultType returns true.
        if (resultHandler.ContainsNumbers || type.IsSimpleResultType())
        {
          var copy = type;
          var menuItem = new MenuItem
          {
            Header = ResultTypeEnumConvert.ToString(copy),
            IsCheckable = true,
            IsChecked = dataGridColumn.GetResultType() == type
          };
          // Stores the chosen type on the column, which the handler observes through its
          // ResultType listener, then schedules a forced recalculation.
          menuItem.Click += (sender, args) =>
          {
            dataGridColumn.SetResultType(copy);
            Recalc();
          };
          menu.Items.Add(menuItem);
        }
      }
      ContextMenu = menu;
      menu.IsOpen = true;
    }

    /// <summary>
    /// Any button press on a stale (lavender) panel triggers the pending recalculation.
    /// </summary>
    private void PanelPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if (IsNeedRecalc)
        Recalc();
    }

    /// <summary>
    /// Wraps the grid's current row header style in a new style based on it, adding a Loaded
    /// handler. Each call adds one more such layer on top of whatever style is then set.
    /// </summary>
    private void CheatStyle(DataGrid dataGrid)
    {
      var dataGridRowHeaderStyle = new Style(typeof(DataGridRowHeader));
      if (dataGrid.RowHeaderStyle != null)
      {
        dataGridRowHeaderStyle.BasedOn = dataGrid.RowHeaderStyle;
      }

      var setter = new EventSetter(LoadedEvent, new RoutedEventHandler(OnRowHeaderLoaded));
      dataGridRowHeaderStyle.Setters.Add(setter);
      dataGrid.RowHeaderStyle = dataGridRowHeaderStyle;
    }

    private void OnRowHeaderLoaded(object sender, RoutedEventArgs e)
    {
      var rowHeader = sender as DataGridRowHeader;
      if (rowHeader == null) return;
      // The row header width is the left offset of the first cell, so relayout is needed once it
      // is known.
      rowWidth = rowHeader.ActualWidth;
      RebuildPanel();
    }

    private void SetupMargin()
    {
    }

    /// <summary>
    /// With no grid, CreateResults is still scheduled, and the sync step then only clears the
    /// canvas.
    /// </summary>
    private void OnDataGridChanged()
    {
      var dataGrid = DataGrid;
      if (dataGrid == null)
      {
        CreateResults();
        return;
      }
      var d = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
      // Removing before adding keeps a single subscription when the same grid is assigned again.
      d.RemoveValueChanged(dataGrid, ItemsSourceChanged);
      d.AddValueChanged(dataGrid, ItemsSourceChanged);
      dataGrid.SetResults(this);
      CheatStyle(dataGrid);
      // A null grid has already returned above, so this check always passes.
      if (dataGrid != null)
      {
        dataGrid.Columns.CollectionChanged -= Columns_CollectionChanged;
        dataGrid.Columns.CollectionChanged += Columns_CollectionChanged;
        DependencyPropertyDescriptor p = DependencyPropertyDescriptor.FromProperty(DataGridHelper.IsUpdatedProperty, typeof(System.Windows.Controls.DataGrid));
        if (p != null)
        {
          p.RemoveValueChanged(dataGrid, IsUpdatedChanged);
          p.AddValueChanged(dataGrid, IsUpdatedChanged);
        }
      }
      CreateResults();
      // Horizontal scrolling inside the grid must shift the cells, see ScrollChanged.
      dataGrid.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ScrollChanged));
    }

    /// <summary>
    /// Only Reset notifications are handled here. Other collection changes reach each ResultHandler
    /// through its own subscription.
    /// </summary>
    private void ItemsSourceChanged(object sender, EventArgs e)
    {
      if (DataGrid.ItemsSource != null)
      {
        var collection = DataGrid.ItemsSource as INotifyCollectionChanged;
        if (collection != null)
        {
          collection.CollectionChanged -= collection_CollectionChanged;
          collection.CollectionChanged += collection_CollectionChanged;
        }
      }
      Recalc();
    }

    void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Reset)
        Recalc();
    }

    private double scrollPostion;

    /// <summary>
    /// Skips events that leave the horizontal offset unchanged, and events at offset 0 with no
    /// horizontal change. In either case the cell positions would not move.
    /// </summary>
    private void ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      if (scrollPostion == e.HorizontalOffset) return;
      if (e.HorizontalOffset == 0 && e.HorizontalChange == 0) return;
      scrollPostion = e.HorizontalOffset;
      RebuildPanel();
    }

    /// <summary>
    /// CreateResultsSync returns early while IsUpdated is true, so cells are rebuilt only once it
    /// reads false.
    /// </summary>
    private void IsUpdatedChanged(object sender, EventArgs e)
    {
      CreateResults();
    }

    public List<ResultHandler> ResultHandlers { get; private set; }

    /// <summary>
    /// The setter ignores unchanged values. Otherwise it repaints the background and raises
    /// PropertyChanged.
    /// </summary>
    public bool IsNeedRecalc
    {
      get { return _isNeedRecalc; }
      private set
      {
        if (_isNeedRecalc == value) return;
        _isNeedRecalc = value;
        SetupColor();
        OnPropertyChanged("IsNeedRecalc");
      }
    }

    private void SetupColor()
    {
      _canvas.Background = IsNeedRecalc ? Brushes.Lavender : Brushes.White;
    }

    /// <summary>
    /// Without a WPF Application, the work runs synchronously.
    /// </summary>
    private void CreateResults()
    {
      var app = Application.Current;
      if (app == null)
      {
        CreateResultsSync();
        return;
      }
      if (_timerResults == null)
      {
        _timerResults = new Timer(a =>
        {
          app.Dispatcher.Invoke(new Action(CreateResultsSync));
        });
      }

      // Due in 500 ms with period 0, so the timer fires once. Calling Change again before then
      // restarts the wait, so a burst of requests yields one rebuild.
      _timerResults.Change(500, 0);
    }

    private Timer _timerResults, _timerRecalc, _timerRebuildPanel;

    private void CreateResultsSync()
    {
      // The canvas is cleared before the checks below, so a null grid or an IsUpdated grid leaves
      // the strip empty.
      _canvas.Children.Clear();
      var dataGrid = DataGrid;
      if (dataGrid == null) return;
      if ((bool) dataGrid.GetValue(DataGridHelper.IsUpdatedProperty)) return;
      ResultHandlers.Clear();
      var visibilityBinding = new Binding
      {
        Source = this,
        Path = new PropertyPath("Visibility"),
        Mode = BindingMode.OneWay
      };
      var autoCalculateBinding = new Binding
      {
        Source = this,
        Path = new PropertyPath("IsAutoCalculate"),
        Mode = BindingMode.OneWay
      };
      foreach (var column in dataGrid.Columns)
      {
        // Reordering columns changes cell order, so each column's DisplayIndex is watched, with
        // remove-then-add avoiding duplicate handlers across rebuilds.
        var d = DependencyPropertyDescriptor.FromProperty(DataGridColumn.DisplayIndexProperty, typeof(DataGridColumn));
        if (d != null)
        {
          d.RemoveValueChanged(column, DisplayIndexChanged);
          d.AddValueChanged(column, DisplayIndexChanged);
        }

        var border = new Border
        {
          BorderThickness = new Thickness(1),
          BorderBrush = Brushes.LightGray,
        };

        var textBox = new TextBlock();

        border.Child = textBox;
        var handler = new ResultHandler(dataGrid, column, textBox, border);
        // The cell width follows the column width through DataGridLengthToWidth, so a border width
        // change below triggers a relayout.
        var widthBinding = new Binding
        {
          Source = column,
          Path = new PropertyPath("Width"),
          Mode = BindingMode.OneWay,
          Converter = DataGridLengthToWidth.Instance
        };

        BindingOperations.SetBinding(border, FrameworkElement.WidthProperty, widthBinding);

        var borderBinding = new Binding
        {
          Source = handler,
          Path = new PropertyPath("Selected"),
          Mode = BindingMode.OneWay,
          Converter = SelectedToBrush.Instance
        };

        BindingOperations.SetBinding(border, Border.BorderBrushProperty, borderBinding);

        DependencyPropertyDescriptor.FromProperty(FrameworkElement.WidthProperty, typeof(Border))
        .AddValueChanged(border, RebuildNeeded);
        // Cell visibility is computed by CustomVisibility from the column's Visibility, the
        // handler's ResultType and Selected. The widthBinding variable is reused for these three
        // inputs.
        var visibileBinding = new MultiBinding
        {
          Converter = CustomVisibility.Instance
        };
        widthBinding = new Binding
        {
          Source = column,
          Path = new PropertyPath("Visibility"),
          Mode = BindingMode.OneWay,
        };
        visibileBinding.Bindings.Add(widthBinding);
        widthBinding = new Binding
        {
          Source = handler,
          Path = new PropertyPath("ResultType"),
          Mode = BindingMode.OneWay
        };
        visibileBinding.Bindings.Add(widthBinding);
        widthBinding = new Binding
        {
          Source = handler,
          Path = new PropertyPath("Selected"),
          Mode = BindingMode.OneWay
        };
        visibileBinding.Bindings.Add(widthBinding);
        
        BindingOperations.SetBinding(border, UIElement.VisibilityProperty, visibileBinding);

        // A collapsed cell takes no horizontal space in layout, so visibility changes schedule a
        // relayout.
        DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(Border))
        .AddValueChanged(border, RebuildNeeded);

        border.ToolTip = column.Header;
        // The handler takes its Visibility and IsAutoCalculate from this control. Setting
        // IsAutoCalculate may trigger an immediate forced calculation in the handler.
        BindingOperations.SetBinding(handler, ResultHandler.VisibilityProperty, visibilityBinding);
        BindingOperations.SetBinding(handler, ResultHandler.IsAutoCalculateProperty, autoCalculateBinding);
        // Called by a handler when it skipped calculating. Sets the refresh tooltip every time but
        // flips IsNeedRecalc only once.
        handler.NeedRecalc = () =>
        {
          _canvas.ToolTip = Properties.Resources.DataGridResults_RefreshResults;
          if (_isNeedRecalc) return;
          IsNeedRecalc = true;
        };
        ResultHandlers.Add(handler);
      }
      SetupColor();
      RebuildPanel();
    }

    private void RebuildNeeded(object sender, EventArgs e)
    {
      RebuildPanel();
    }

    private void DisplayIndexChanged(object sender, EventArgs e)
    {
      RebuildPanel();
    }

    /// <summary>
    /// Debounced like CreateResults. Repeated calls within 500 ms give one pass over all handlers.
    /// </summary>
    public void Recalc()
    {
      var app = Application.Current;
      if (app == null)
      {
        RecalcSync();
        return;
      }

      if (_timerRecalc == null)
      {
        _timerRecalc = new Timer(a =>
        {
          app.Dispatcher.Invoke(new Action(RecalcSync));
        });
      }

      _timerRecalc.Change(500, 0);
    }

    /// <summary>
    /// Forces every handler to compute regardless of IsAutoCalculate, then clears the stale state
    /// and tooltip.
    /// </summary>
    private void RecalcSync()
    {
      foreach (var resultHandler in ResultHandlers)
      {
        resultHandler.Recalc();
      }
      IsNeedRecalc = false;
      _canvas.ToolTip = null;
    }

    public void Refresh()
    {
      RebuildPanel();
    }

    /// <summary>
    /// Uses a shorter 100 ms debounce, since layout reacts to scrolling and resizing.
    /// </summary>
    private void RebuildPanel()
    {
      var app = Application.Current;
      if (app == null)
      {
        RebuildPanelSync();
        return;
      }

      if (_timerRebuildPanel == null)
      {
        _timerRebuildPanel = new Timer(a =>
        {
          app.Dispatcher.Invoke(new Action(RebuildPanelSync));
        });
      }

      _timerRebuildPanel.Change(100, 0);
    }

    private void RebuildPanelSync()
    {
      var width = _canvas.ActualWidth;
      // A zero width means the canvas has not been laid out yet, so nothing is placed.
      if (width == 0) return;
      var conv = new DisplayIndexToPosition { DataGrid = DataGrid };
      _canvas.Children.Clear();
      // Cells start right of the row header and shift left by the horizontal scroll offset.
      var left = rowWidth - scrollPostion;
      double maxWidth = 0;
      foreach (var item in ResultHandlers.OrderBy(a => conv.GetPosition(a.DataGridColumn)))
      {
        var c = item.Control;
        var w = c.Visibility == Visibility.Collapsed ? 0.0 : c.Width ;
        // Only cells lying wholly inside the canvas are added. Example: header 20, scroll 30,
        // widths 50 and 50, canvas 100. The first cell starts at -10 and is skipped; the second
        // spans 40 to 90 and is placed.
        if (left >= 0 && left + w <= width)
        {
          c.SetValue(Canvas.LeftProperty, left);
          _canvas.Children.Add(c);
        }
        left += c.Visibility == Visibility.Collapsed ? 0.0 : c.Width;
        // maxWidth here accumulates the largest cell ActualHeight, which becomes the canvas
        // height.
        var max = double.IsNaN(c.ActualHeight) ? 0.0 : c.ActualHeight;
        maxWidth = Math.Max(maxWidth, max);
      }
      _canvas.Height = maxWidth;
      // A zero height means the cells were not measured yet, so relayout is retried up to nine
      // times. The counter resets once a height is found or the retries run out.
      if (countRefresh < 9 && maxWidth == 0)
      {
        countRefresh++;
        Refresh();
      }
      else countRefresh = 0;
    }

    private int countRefresh;
    private double rowWidth;

    /// <summary>
    /// Adding or removing columns rebuilds every cell and handler.
    /// </summary>
    private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      CreateResults();
    }

    #region Implementation of INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Calls when PropertyChanged event raised.
    /// </summary>
    /// <param name="propertyName">Name of property</param>
    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    } 
    #endregion
  }
}
