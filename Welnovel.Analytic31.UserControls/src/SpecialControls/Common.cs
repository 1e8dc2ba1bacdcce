/*
 * Supplies WPF value converters and a message list control for data binding. ExtensionConverter
 * turns a string into a flag by comparing it with the parameter, and turns it back. DoubleToDouble
 * scales a number by a double parameter. TypeToBrush paints error messages red. MessageTo splits a
 * message description at '@' into display texts, or gives the visibility of the message's action
 * link. ProcessMessages keeps its own copy of the assigned messages. Clicking a message's text
 * runs its action, removes the message, refreshes the grid view and raises ActionExecute. Each
 * converter offers a shared Instance that is created on first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.CommonClasses.UI;
using Binding = System.Windows.Data.Binding;
using Size = System.Windows.Size;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
  /// <summary>
  /// Back-conversion writes the parameter only when the bound flag becomes true, so several
  /// bindings with different parameters on one source each write only their own value.
  /// </summary>
  public class ExtensionConverter : ValueConverter
  {
    private static ExtensionConverter _instance;

    public static ExtensionConverter Instance
    {
      get { return _instance ?? (_instance = new ExtensionConverter()); }
    }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The result is true when both sides are equal strings, for example value "csv" with
      // parameter "csv". It is also true when neither side is a string, because both casts then
      // give null.
      return (value as string) == (parameter as string);
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The unboxing cast throws if the value is not a bool. Returning Binding.DoNothing on false
      // leaves the source unchanged.
      if (!((bool) value))
        return Binding.DoNothing;

      return parameter as string;
    }
  }

  public class DoubleToDouble : ValueConverter
  {
    private static DoubleToDouble _instance;

    public static DoubleToDouble Instance
    {
      get { return _instance ?? (_instance = new DoubleToDouble()); }
    }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Both value and parameter must be boxed doubles. For example, 200 with parameter 0.5 gives
      // 100, and ConvertBack turns 100 back into 200.
      return ((double) value) * ((double) parameter);
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return ((double) value)/((double) parameter);
    }
  }

  /// <summary>
  /// Interaction logic for ProcessMessages.xaml
  /// </summary>
  public partial class ProcessMessages : INotifyPropertyChanged
  {
    /// <summary>
    /// Holds a copy made by SoftClone, so removing a clicked message never alters the caller's
    /// list.
    /// </summary>
    private IList<Message> _messages;

    public ProcessMessages()
    {
      InitializeComponent();
    }

    public IList<Message> Messages
    {
      get { return _messages; }
      set
      {
        _messages = SoftClone(value);
        OnPropertyChanged("Messages");
      }
    }

    /// <summary>
    /// Builds a new Message for each entry from its Type, Description, Source and Action. A null
    /// input gives null and an empty input gives an empty list.
    /// </summary>
    public IList<Message> SoftClone(IList<Message> messages)
    {
      if (messages == null) return null;
      var list = new List<Message>();
      foreach (var message in messages)
      {
        list.Add(new Message(message.Type, message.Description, message.Source, message.Action));
      }

      return list;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [Localizable(false)]
    private void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Does nothing unless the clicked TextBlock's Tag is a Message with an Action, so messages
    /// without an action stay in the list. The action runs before the message is removed.
    /// </summary>
    private void TextBlockMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      var messages = Messages;
      if (messages == null) return;

      var textBlock = sender as TextBlock;
      if (Welnovel.Analytic31.CommonClasses.Common.IsNull(textBlock)) return;

      var message = textBlock.Tag as Message;
      if (Welnovel.Analytic31.CommonClasses.Common.IsNull(message)) return;

      if (Welnovel.Analytic31.CommonClasses.Common.IsNull(message.Action)) return;
      message.Action();
      
      messages.Remove(message);

      // A List<T> raises no change notifications, so the grid's view must be refreshed by hand to
      // drop the removed row.
      var defaultView = System.Windows.Data.CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
      if (defaultView != null) defaultView.Refresh();

      // Subscribers are told only after the action has run and the message has gone.
      OnActionExecute();

    }

    public event Action ActionExecute;

    private void OnActionExecute()
    {
      var handler = ActionExecute;
      if (handler != null) handler();
    }
  }

  /// <summary>
  /// Error messages get red and every other type gets black. A value that is not a MessageType
  /// falls into the catch and also gets black. The two brushes are shared through Instance.
  /// </summary>
  public class TypeToBrush : ValueConverter
  {
    private static TypeToBrush _instance;

    public static TypeToBrush Instance
    {
      get
      {
        return _instance ?? (_instance = new TypeToBrush());
      }
    }

    private System.Windows.Media.SolidColorBrush clNormal= new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
    private System.Windows.Media.SolidColorBrush clRed = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        return ((MessageType) value) == MessageType.Error ? clRed : clNormal;
      }
      catch (Exception)
      {
        return clNormal;
      }
    }
  }

  public class MessageTo : ValueConverter
  {
    private static MessageTo _instance;

    public static MessageTo Instance
    {
      get { return _instance ?? (_instance = new MessageTo()); }
    }

    /// <summary>
    /// Example description "Peak missing@Add peak": with a parameter the result is "Peak missing",
    /// without one it is "Add peak". With "Peak missing@" and no parameter, the resource text is
    /// used instead.
    /// </summary>
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var nonSuggestText = Resources.MessageTo_Convert_Исправить_;

      var message = value as Message;
      if (Welnovel.Analytic31.CommonClasses.Common.IsNull(message))
        return Binding.DoNothing;

      // Binding to a Visibility target hides the action text when the message has no Action.
      if (targetType == typeof (Visibility))
      {
        return Welnovel.Analytic31.CommonClasses.Common.IsNull(message.Action) ? Visibility.Collapsed : Visibility.Visible;
      }

      var splitValues = message.Description.Split('@');

      // With no '@', the full description is shown when a parameter is given, and the resource
      // text is shown otherwise. Only the first two parts of a split are ever used.
      if (splitValues.Length < 2)
      {
        return Welnovel.Analytic31.CommonClasses.Common.IsNull(parameter) ? nonSuggestText : message.Description;
      }

      if (Welnovel.Analytic31.CommonClasses.Common.IsNull(parameter)) return string.IsNullOrEmpty(splitValues[1]) ? nonSuggestText : splitValues[1];

      return splitValues[0];
   
    }

    
  }
}
