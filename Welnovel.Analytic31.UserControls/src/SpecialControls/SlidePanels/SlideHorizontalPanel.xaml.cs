/*
 * Makes a panel that slides open and closed by animating its Width between DefWidth and the width
 * of its widest child. Each element added to Children moves into stkPnl and gets a SizeHelper
 * bound to its ActualWidth; any width change recomputes MaxChildWidth and re-animates while the
 * panel is open. Mouse enter and leave go through AsyncRuner to ShowHide, which sets IsOpen on the
 * dispatcher, and IsOpen starts the animation. IsFix keeps the panel from closing on mouse leave.
 * The margin converters derive margins and visibility from the open state and the widths.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using System;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SlidePanels
{

  /// <summary>
  /// Interaction logic for SlideHorizontalPanel.xaml
  /// </summary>
  [ContentProperty("Children")]
  public partial class SlideHorizontalPanel :INotifyPropertyChanged
  {
    private readonly AsyncRuner _asyncRuner;
    /// <summary>
    /// Holds every helper created, for SetMaxSize to take the maximum. Helpers are never removed.
    /// </summary>
    private readonly List<SizeHelper> _sizeHelpers=new List<SizeHelper>();

    public SlideHorizontalPanel()
    {
      InitializeComponent();
      Children= new ObservableCollection<UIElement>();
      Children.CollectionChanged+=CollectionCollectionChanged;
      _asyncRuner = new AsyncRuner(ShowHide, false, 100) {Timeout = 300};
    }

    public static readonly DependencyProperty DefWidthProperty =DependencyProperty.Register("DefWidth", typeof (double), typeof (SlideHorizontalPanel), new PropertyMetadata(default(double), DefWidthChanged));

    private static void DefWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var sender = d as SlideHorizontalPanel;
      sender.OnDefWidthChanged(); 
    }

    public double DefWidth
    {
      get { return (double) GetValue(DefWidthProperty); }
      set { SetValue(DefWidthProperty, value); }
    }

    public ObservableCollection<UIElement> Children { get; set; }

    private bool _isOpen;
    public bool IsOpen
    {
      get { return _isOpen; }
      set
      {
        // Skipping an equal value keeps the running animation from restarting.
        if (_isOpen==value)
        {
          return;
        }
        _isOpen = value;
        MakeActions();
        OnPropertyChanged("IsOpen");
      }
    }

    

    private bool _isFix;
    public bool IsFix
    {
      get { return _isFix; }
      set
      {
        if (_isFix == value)
        {
          return;
        }
        _isFix = value;
        // Fixing the panel sets the column span to 1 at once. Unfixing restores span 2 only when
        // the next animation completes.
        if (_isFix) SetValue(Grid.ColumnSpanProperty,1);
        OnPropertyChanged("IsFix");
      }
    }

    private double _maxChildWidth;
    public double MaxChildWidth
    {
      get { return _maxChildWidth; }
      private set { _maxChildWidth = value; OnPropertyChanged("MaxChildWidth");  }
    }

    private void MakeActions()
    {
      if (IsOpen)
      {
        // The stack panel is made visible before the panel widens, so its content shows during the
        // animation. On closing it stays visible until the animation completes.
        stkPnl.Visibility=Visibility.Visible;
        Animate(MaxChildWidth);
        return;
      }
      Animate(DefWidth);
    }

    private void OnDefWidthChanged()
    {
      // Sets Width directly, then animates to the same value, which replaces any animation still
      // running.
      Width = DefWidth;
      Animate(DefWidth);
    }

    private void CollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Remove and Reset carry no NewItems, so removed children stay in stkPnl and their helpers
      // stay in the list.
      if (e.NewItems==null)
      {
        return;
      }

      foreach (var newItem in e.NewItems)
      {
        var uiElement = newItem as UIElement;
        // The first item that is not a UIElement stops processing of all later items in the same
        // change.
        if (uiElement == null) return;
        stkPnl.Children.Add(uiElement);
        var sH = new SizeHelper();
        var clm = new Binding("ActualWidth") {Source = uiElement, Mode = BindingMode.OneWay};
        BindingOperations.SetBinding(sH, SizeHelper.SizeProperty, clm);
        _sizeHelpers.Add(sH);
        sH.PropertyChanged += SizeHelperPropertyChanged;
        // Before layout, ActualWidth is 0, so the real width usually arrives later through
        // SizeHelperPropertyChanged.
        MaxChildWidth = Math.Max(MaxChildWidth, sH.Size);
      }
    }

    private void SetMaxSize()
    {
      var oldWidht = MaxChildWidth;
      // The list cannot be empty here, because this runs only from a helper that was already
      // added. A shrinking child lowers the maximum too.
      MaxChildWidth=_sizeHelpers.Max(a => a.Size);
      // A closed panel stays at DefWidth, so only an open panel is re-animated, and only when the
      // maximum changed.
      if (IsOpen && oldWidht!=MaxChildWidth)
      {
        Animate(MaxChildWidth);
      }
    }

    private void SizeHelperPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      SetMaxSize();
    }


    private void Animate(double width)
    {
      // Animates from the current width over 0.1 s. Completed reads IsOpen and IsFix when the
      // animation ends, not when it starts.
      var animation = new DoubleAnimation(width, new Duration(TimeSpan.FromSeconds(.1)));
      animation.Completed += (sender, args) =>
                               {
                                 if (!IsOpen) stkPnl.Visibility = Visibility.Collapsed;
                                 if (!IsFix) SetValue(Grid.ColumnSpanProperty, 2);
                               };
      BeginAnimation(WidthProperty,animation);
    }

    private void ShowHide(object value)
    {
      // Mouse enter passes true, which opens the panel; mouse leave passes null, which closes it.
      // BeginInvoke makes IsOpen change on the control's own thread.
      Dispatcher.BeginInvoke (new Action(()=> IsOpen = value!=null),null);
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      _asyncRuner.AsyncExecute(true);
      base.OnMouseEnter(e);
    }


    protected override void OnMouseLeave(MouseEventArgs e)
    {
      // While the panel is fixed, a leave is ignored completely, including the base handler.
      if (_isFix) return;
      _asyncRuner.AsyncExecute(null);
      base.OnMouseLeave(e);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }

  }


  public class MarginConverter : MultiValueConverter
  {
    readonly Thickness _defMargin = new Thickness(0,0,0,0);

    public Thickness DefMargin
    {
      get { return _defMargin; }
    }

    /// <summary>
    /// Expects, in order, the open flag, the panel width and the element width. When the standard
    /// check on three values fails, nothing is updated.
    /// </summary>
    public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (!MakeStandartCheck(values, 3)) return Binding.DoNothing;
      var isOpen = (bool)values[0];
      var panelWidth = (double)values[1];
      var elementWidth = (double)values[2];
      if (isOpen)
      {
        // Open with panel 50 and element 120 gives a right margin of -70. An element of 30, or any
        // closed panel, gives a zero margin.
        return elementWidth < panelWidth ? _defMargin : new Thickness(0, 0, panelWidth-elementWidth, 0);
      }
      return _defMargin; 
    }
  }

  public class MarginToVisibility:IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var val=(Thickness) value;
      // A margin that is zero on all four sides collapses the element; any other margin shows it.
      // A value that is not a Thickness throws on unboxing.
      if (val.Left==0 && val.Right==0 && val.Top==0 && val.Bottom==0)
        return System.Windows.Visibility.Collapsed;
        return System.Windows.Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class SizeToMargin :ValueConverter
  {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Size 80 gives a right margin of -80. The value must be a boxed double.
      return new Thickness(0,0,-(double)value,0);
    }
  }
}
