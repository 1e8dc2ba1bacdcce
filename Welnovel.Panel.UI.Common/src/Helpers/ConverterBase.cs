namespace Welnovel.Panel.UI.Common.Helpers
{
  using System;
  using System.Globalization;
  using System.Windows.Data;
  using System.Windows.Markup;

  /// <summary>
  /// ProvideValue hands XAML one shared T per closed generic type instead of a new converter per
  /// use.
  /// </summary>
  public abstract class ConverterBase<T> : MarkupExtension, IValueConverter
      where T : class, new()
  {
    private static T _instance;
    public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return _instance ?? (_instance = new T());
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // By default the binding source is left unchanged.
      return Binding.DoNothing;
    }
  }
}
