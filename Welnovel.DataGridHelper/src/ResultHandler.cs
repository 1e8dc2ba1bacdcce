/*
 * Computes one aggregate (count, sum, min, max or average) for a single DataGrid column over the
 * grid's ItemsSource and writes it into a TextBlock. The values come from the column's Binding or
 * ClipboardContentBinding path, or else its SortMemberPath. The column's ResultType and Filter
 * attached values, collection changes and item property changes all trigger recalculation.
 * Item-driven changes are coalesced by a 500 ms one-shot timer. When IsAutoCalculate is off,
 * unforced calculations only call NeedRecalc and redisplay the previous result, and Recalc forces
 * a real computation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.DataGridHelper
{
  public class ResultHandler : DependencyObject, INotifyPropertyChanged
  {
    private readonly DataGrid _dataGrid;
    private readonly DataGridColumn _dataGridColumn;
    private readonly TextBlock _textBlock;
    private readonly string _valuePath;
    private DataGridResultType _resultType;
    /// <summary>
    /// Set when the filter rejects any item during a calculation, and shown as a leading "*".
    /// </summary>
    private bool _filtered;

    /// <summary>
    /// Bound from the owning results control. Any change goes through UpdateView.
    /// </summary>
    public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
      "Visibility", typeof(Visibility), typeof(ResultHandler), new PropertyMetadata(Visibility.Visible, VisibilityCahnged));

    private static void VisibilityCahnged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((ResultHandler)d).OnVisibilityChanged();
    }

    public Visibility Visibility
    {
      get { return (Visibility) GetValue(VisibilityProperty); }
      set { SetValue(VisibilityProperty, value); }
    }

    public static readonly DependencyProperty IsAutoCalculateProperty = DependencyProperty.Register(
      "IsAutoCalculate", typeof(bool), typeof(ResultHandler), new PropertyMetadata(false, AutoCalculateChanged));

    private static void AutoCalculateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((ResultHandler)d).OnAutoCalculateChanged();
    }

    public bool IsAutoCalculate
    {
      get { return (bool)GetValue(IsAutoCalculateProperty); }
      set { SetValue(IsAutoCalculateProperty, value); }
    }

    /// <summary>
    /// Invoked when a calculation is skipped because IsAutoCalculate is off and the call was not
    /// forced.
    /// </summary>
    internal Action NeedRecalc { get; set; }

    /// <summary>
    /// Formats numeric results. When null, the invariant-culture ToString is used.
    /// </summary>
    public Func<double, string> Converter { get; set; }

    public FilterDelegate Filter { get; private set; }

    public DataGridColumn DataGridColumn
    {
      get { return _dataGridColumn; }
    }

    public DataGridResultType ResultType
    {
      get { return _resultType; }
      // An empty property name signals that all properties changed, which refreshes the visibility
      // multi-binding.
      set { _resultType = value; OnPropertyChanged(""); }
    }

    public FrameworkElement Control { get; private set; }


    private bool _needCalculate;
    private readonly bool _containsNumbers;
    public bool ContainsNumbers
    {
      get { return _containsNumbers; }
    }

    private double _result = double.NaN;
    private bool _selected;
    private readonly object _lockObject = new object();

    public ResultHandler()
    {
      ResultType = DataGridResultType.None;
    }

    /// <summary>
    /// Registers itself on the column, resolves the value path, subscribes to the column's
    /// ResultType and Filter, then runs a first unforced calculation.
    /// </summary>
    public ResultHandler(DataGrid dataGrid, DataGridColumn column, TextBlock textBlock, FrameworkElement control)
    {
      try
      {
        Control = control;
        _dataGrid = dataGrid;
        _dataGridColumn = column;
        _dataGridColumn.SetResultHandler(this);
        var clipboardBinding = _dataGridColumn.GetValue("Binding") as Binding
                               ?? _dataGridColumn.GetValue("ClipboardContentBinding") as Binding;
        // Example: a Binding with Path "Order.Total" gives "Order.Total". With no binding, or one
        // without a Path, the column's SortMemberPath is used.
        _valuePath = clipboardBinding == null ? _dataGridColumn.SortMemberPath :
          clipboardBinding.Path == null ? _dataGridColumn.SortMemberPath : clipboardBinding.Path.Path;
        _textBlock = textBlock;
        _containsNumbers = _dataGridColumn.GetContainsNumbers();
        var dpd = DependencyPropertyDescriptor.FromProperty(DataGridHelper.ResultTypeProperty, typeof(DataGridColumn));
        dpd.AddValueChanged(_dataGridColumn, ResultTypeChanged);
        var dpd1 = DependencyPropertyDescriptor.FromProperty(DataGridHelper.FilterProperty, typeof(DataGridColumn));
        dpd1.AddValueChanged(_dataGridColumn, FilterChanged);
        // Filter and type are read before the first calculation. IsAutoCalculate is still false at
        // this point, so that pass only shows text.
        GetFilter();
        GetResultType();
        Calculate();
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Raises PropertyChanged on every assignment, even when the value is unchanged.
    /// </summary>
    public bool Selected
    {
      get { return _selected; }
      set
      {
        _selected = value;
        OnPropertyChanged("Selected");
      }
    }

    private void GetResultType()
    {
      ResultType = _dataGridColumn.GetResultType();
      // Clearing the result makes Count show "-" until the next calculation.
      _result = Double.NaN;
    }

    private void ResultTypeChanged(object sender, EventArgs e)
    {
      GetResultType();
      Calculate();
    }

    private void GetFilter()
    {
      if (_dataGridColumn.GetValue(DataGridHelper.FilterProperty) != null)
        Filter = _dataGridColumn.GetValue(DataGridHelper.FilterProperty) as FilterDelegate;
      else
        Filter = null;
    }

    private void FilterChanged(object sender, EventArgs e)
    {
      GetFilter();
      Calculate();
    }

    private void ItemsSourceChanged(object sender, EventArgs e)
    {
      Calculate();
    }


    /// <summary>
    /// Only the switch to true triggers a forced calculation. Switching off keeps the last result.
    /// </summary>
    private void OnAutoCalculateChanged()
    {
      if (IsAutoCalculate)
        Calculate(true);
    }

    internal void Recalc()
    {
      Calculate(true);
    }

    public void NeedRecalculate()
    {
      Calculate();
    }

    private bool IsAccepted(object item)
    {
      // A null filter accepts every item. Otherwise the filter receives the item and the current
      // result type.
      if (Filter == null) return true;
      var result = Filter(item, ResultType);
      if (!result) _filtered = true;
      return result;
    }

    private Timer _timerRecalc;

    /// <summary>
    /// Runs the unforced Calculate once, 500 ms after the last trigger, on the UI thread. With
    /// auto-calculate off, this only signals NeedRecalc.
    /// </summary>
    private void CalculateAsync()
    {
      var app = Application.Current;
      if (app == null)
      {
        Calculate();
        return;
      }
      if(_timerRecalc == null)
      {
        _timerRecalc = new Timer(a =>
        {
          app.Dispatcher.Invoke(new Action(() => Calculate()));
        });
      }

      _timerRecalc.Change(500, 0);
    }

    private void Calculate(bool force = false)
    {
      // The lock serialises calculations on this handler.
      lock (_lockObject)
      {
        // Set first, so that an early return while invisible leaves a pending calculation for
        // UpdateView.
        _needCalculate = true;
        if (Visibility != Visibility.Visible || _dataGrid == null) return;
        if (!IsAutoCalculate && !force)
        {
          if (NeedRecalc != null)
            NeedRecalc();
          ShowText();
          return;
        }
        _filtered = false;
        var collection = _dataGrid.ItemsSource;
        if (collection == null)
        {
          ShowText();
          return;
        }
        var notifyCollectionChanged = collection as INotifyCollectionChanged;
        if (notifyCollectionChanged != null)
        {
          // Removing before adding keeps one subscription across repeated calculations.
          notifyCollectionChanged.CollectionChanged -= collection_CollectionChanged;
          notifyCollectionChanged.CollectionChanged += collection_CollectionChanged;
        }
        if (ResultType == DataGridResultType.None)
        {
          ShowText();
          return;
        }
        if (ResultType == DataGridResultType.Count)
        {
          // Count needs no value path and counts accepted items of any type.
          var count = collection.Cast<object>().Count(IsAccepted);
          SetResult(count);
          return;
        }
        // Without a value path, no result is computed and the previous text stays.
        if (String.IsNullOrEmpty(_valuePath)) return;
        var sum = 0.0;
        var min = double.NaN;
        var max = double.NaN;
        var acceptedCount = 0;
        // Example with accepted values 3, null, 5: sum 8, min 3, max 5, three accepted items.
        foreach (var item in collection)
        {
          if (IsAccepted(item))
          {
            ++acceptedCount;
            var property = _valuePath;
            var value = item.GetValue(property);
            // Watches the object that owns the final path segment, so editing the value schedules
            // a recalculation.
            var originalObject = GetOriginalObject(item, property);
            if (originalObject != null)
            {
              originalObject.PropertyChanged -= originalObject_PropertyChanged;
              originalObject.PropertyChanged += originalObject_PropertyChanged;
            }
            if (_containsNumbers)
              try
              {
                if (value == null) continue;
                // A value that cannot be converted to double throws and the loop stops with the
                // partial totals.
                var doubleValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                sum += doubleValue;
                // NaN marks "no value yet", so the first number seeds both min and max.
                if (double.IsNaN(min))
                {
                  min = max = doubleValue;
                }
                else
                {
                  if (doubleValue < min)
                    min = doubleValue;
                  if (doubleValue > max)
                    max = doubleValue;
                }
              }
              catch (Exception) { break; }
          }
        }
        switch (ResultType)
        {
          case DataGridResultType.Sum:
            SetResult(sum);
            break;
          case DataGridResultType.Min:
            SetResult(min);
            break;
          case DataGridResultType.Max:
            SetResult(max);
            break;
          case DataGridResultType.Avg:
            // acceptedCount counts accepted items including nulls; with none accepted this is 0/0, giving
            // NaN.
            SetResult(sum / acceptedCount);
            break;
          // Result types not handled above clear the text.
          default:
            _textBlock.Text = string.Empty;
            _needCalculate = false;
            break;
        }
      }
    }

    private void SetResult(double value)
    {
      _result = value;
      ShowText();
    }

    private void ShowText()
    {
      var filtered = _filtered ? "*" : string.Empty;
      var converter = Converter;
      if (_dataGrid == null) return;
      if (_dataGrid.ItemsSource == null)
      {
        _textBlock.Text = string.Empty;
        return;
      }

      switch (ResultType)
      {
        case DataGridResultType.None:
          _textBlock.Text = string.Empty;
          break;
        case DataGridResultType.Count:
          // Count is shown as an integer, or "-" while the result is NaN.
          _textBlock.Text = filtered + (Double.IsNaN(_result) ? "-" : ((int)_result).ToString());
          break;
        default:
          // For numeric columns, a filtered result of 12.5 shows "*12.5" without a converter.
          // Non-numeric columns show nothing for these types.
          _textBlock.Text = _containsNumbers
                              ? filtered +
                                (converter == null ? _result.ToString(CultureInfo.InvariantCulture) : converter(_result))
                              : string.Empty;
          break;
      }
      _needCalculate = false;
    }

    private void OnVisibilityChanged()
    {
      UpdateView();
    }

    private void originalObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      CalculateAsync();
    }

    private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Reset is left to the results control, which forces a recalculation for it.
      if (e.Action == NotifyCollectionChangedAction.Reset) return;
      CalculateAsync();
    }

    /// <summary>
    /// Example: "Order.Total" resolves "Order" on the item via GetValue and returns it if it
    /// notifies changes. A single-segment path returns the item itself.
    /// </summary>
    private INotifyPropertyChanged GetOriginalObject(object item, string path)
    {
      var paths = path.Split('.').ToArray();
      if (paths.Length < 2)
        return item as INotifyPropertyChanged;
      Array.Resize(ref paths, paths.Length - 1);
      return item.GetValue(paths) as INotifyPropertyChanged;
    }

    /// <summary>
    /// Calculates when a calculation is still pending, otherwise only redraws the stored result.
    /// </summary>
    public void UpdateView()
    {
      if (_needCalculate)
        Calculate();
      else
        ShowText();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
