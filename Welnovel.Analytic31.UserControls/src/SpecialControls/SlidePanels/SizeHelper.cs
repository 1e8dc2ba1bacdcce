/*
 * Exposes a bindable double Size, for example bound to an element's ActualWidth. Every change of
 * that dependency property is re-raised as an ordinary PropertyChanged event, so plain event
 * subscribers can follow a binding's value.
 */
using System.Windows;
using System.ComponentModel;


namespace Welnovel.Analytic31.UserControls.SpecialControls.SlidePanels
{
  public class SizeHelper : DependencyObject, INotifyPropertyChanged
  {
    public static readonly DependencyProperty SizeProperty =DependencyProperty.Register("Size", typeof (double), typeof (SizeHelper), new PropertyMetadata(default(double), SizeChanged));

    private static void SizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var sender = d as SizeHelper;
      sender.CallPropertyChange();
    }

    public double Size
    {
      get { return (double) GetValue(SizeProperty); }
      set { SetValue(SizeProperty, value); }
    }

    internal void CallPropertyChange()
    {
      // An empty property name tells listeners that all properties may have changed.
      OnPropertyChanged(string.Empty);

    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
